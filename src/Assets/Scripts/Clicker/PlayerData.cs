/*
 * Root object of the player's save: BigInteger currency balances, timers, planets, missions and
 * purchase flags, plus the events other systems listen to. Every change goes through
 * CallOnChanged, which bumps Version before notifying OnChanged listeners, so Version counts saved
 * edits. Balances are copied into string fields around serialization. GetDict flattens the whole
 * save into string pairs, with nested objects as Unity JSON. DefaultStart builds a fresh game, and
 * CopyPlayerFrom adopts another instance's state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Runtime.Serialization;
using System.Numerics;

namespace Clicker
{
    public class PlayerData
    {
        /// <summary>
        /// DefaultStart is the only code that writes this into GlobalVersion.
        /// </summary>
        public const int GLOBAL_VERSION_VALUE = 76;
        public const string MONEYSOFT = "MoneySoft";
        public const string MONEYHARD = "MoneyHard";
        public const string TIMERS = "Timers";
        public const string PLANETS_SAVE = "PlanetsSave";
        public const string NO_ADS = "NoAds";
        public const string VERSION = "Version";
        public const string GLOBAL_VERSION = "GlobalVersion";
        public const string STARTER_PACK = "StarterPack";
        public const string MISSIONS = "Missions";

        public BigInteger MoneySoft;
        public BigInteger MoneyHard;

        /// <summary>
        /// Text copies of the balances, filled before serializing and parsed back after
        /// deserializing.
        /// </summary>
        public string MoneySoftStr;
        public string MoneyHardStr;

        public PlayerTimers Timers;
        public PlanetsSave PlanetsSave;
        public MissionsSave Missions;
        public int NoAds;
        public int StarterPack;

        public long Version = 0;
        public int GlobalVersion;


        public PlayerData()
        {
            MoneySoft = 0;
            MoneyHard = 0;
            NoAds = 0;
            Version = 0;
            StarterPack = 0;
            Missions = new MissionsSave();
            PlanetsSave = new PlanetsSave();

            Timers = new PlayerTimers();
            Timers.timers = new List<PlayerTimer>();
        }

        public void Init()
        {
            PlanetsSave.Init();
        }

        public void DefaultStart()
        {
            // Wipes every PlayerPrefs key, including the one that limits the starter-pack popup,
            // before building a blank save.
            PlayerPrefs.DeleteAll();
            Initialized = true;
            DefaultData = true;
            PlayerPrefs.DeleteKey("timeOfLastBubbleSpawn");
            PlanetsSave = new PlanetsSave();
            Timers = new PlayerTimers();
            Timers.timers = new List<PlayerTimer>();
            MoneySoft = 0;
            MoneyHard = 0;
            NoAds = 0;
            StarterPack = 0;
            Missions = new MissionsSave();
            Version = 0;
            // Both calls pass false, so building the default save fires no change event and leaves
            // Version at 0. Planet 1 becomes current and is added, and its analytics events are
            // still sent.
            PlanetsSave.SetCurrentPlanet(1, false);
            PlanetsSave.AddPlanet(1, false);
            GlobalVersion = GLOBAL_VERSION_VALUE;
        }



        /// <summary>
        /// Takes the other object's Timers, PlanetsSave and Missions by reference, so both
        /// instances share them afterward. Events, DefaultData and PlanetsSave.Init are left
        /// untouched.
        /// </summary>
        public void CopyPlayerFrom(PlayerData player)
        {
            MoneySoft = player.MoneySoft;
            MoneyHard = player.MoneyHard;
            Timers = player.Timers;
            PlanetsSave = player.PlanetsSave;
            NoAds = player.NoAds;
            Version = player.Version;
            GlobalVersion = player.GlobalVersion;
            StarterPack = player.StarterPack;
            Missions = player.Missions;

            Initialized = true;
        }


        public Dictionary<string, string> GetDict()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(MONEYSOFT, MoneySoft.ToString());
            dict.Add(MONEYHARD, MoneyHard.ToString());
            dict.Add(TIMERS, JsonUtility.ToJson(Timers));
            dict.Add(PLANETS_SAVE, JsonUtility.ToJson(PlanetsSave));
            dict.Add(NO_ADS, NoAds.ToString());
            // Version is written as the count of changes made so far.
            dict.Add(VERSION, Version.ToString());
            dict.Add(GLOBAL_VERSION, GlobalVersion.ToString());
            dict.Add(STARTER_PACK, StarterPack.ToString());
            dict.Add(MISSIONS, JsonUtility.ToJson(Missions));
            return dict;
        }

        public event OnMergeBonusEvent OnMergeBonus;
        public event OnPlayerDataChanged OnChanged;
        public event OnNewCreatureInCollection OnNewCreatureInCollection;

        public bool Initialized { get; set; }
        public bool DefaultData { get; set; }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            MoneySoftStr = MoneySoft.ToString();
            MoneyHardStr = MoneyHard.ToString();
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // An empty or missing string keeps the current balance, which the constructor set to
            // 0.
            if (!string.IsNullOrEmpty(MoneySoftStr))
            {
                MoneySoft = BigInteger.Parse(MoneySoftStr);
            }

            if (!string.IsNullOrEmpty(MoneyHardStr))
            {
                MoneyHard = BigInteger.Parse(MoneyHardStr);
            }
        }

        public void CallOnMergeBonus()
        {
            if (OnMergeBonus != null)
            {
                OnMergeBonus();
            }
        }

        public void CallOnChanged()
        {
            // Version rises on every call, even with no listeners.
            Version++;
            if (OnChanged != null)
            {
                OnChanged();
            }
        }

        public void CallOnNewCreatureInCollection(int creatureId)
        {
            if (OnNewCreatureInCollection != null)
            {
                OnNewCreatureInCollection(creatureId);
            }
        }

        public void AddMoney(MoneyType type, BigInteger number)
        {
            switch (type)
            {
                case MoneyType.Hard:
                    MoneyHard += number;
                    break;

                case MoneyType.Soft:
                    MoneySoft += number;
                    break;
            }
            // A MoneyType not listed here changes no balance but still counts as a change.
            CallOnChanged();
        }

        public bool EnoughMoney(MoneyType type, BigInteger number)
        {
            switch (type)
            {
                case MoneyType.Hard:
                    return MoneyHard >= number;

                case MoneyType.Soft:
                    return MoneySoft >= number;
            }

            // A money type not listed here is never affordable.
            return false;
        }

        public bool EnoughMoney(Price price)
        {
            return EnoughMoney(price.priceType, price.priceValue);
        }

        public bool SpendMoney(MoneyType type, BigInteger number, GameCategory category, GameScreen screen, string itemId)
        {
            // When the balance is short, such as spending 50 from 40, the method returns false
            // without changing anything or sending analytics.
            if (!EnoughMoney(type, number))
            {
                return false;
            }

            switch (type)
            {
                case MoneyType.Hard:
                    MoneyHard -= number;
                    // The explicit int conversion of a BigInteger throws OverflowException outside
                    // the int range.
                    Core.Analytics.SendHardEvent(category, screen, itemId, (int)number);
                    break;

                case MoneyType.Soft:
                    MoneySoft -= number;
                    Core.Analytics.SendSoftEvent(category, screen, itemId, number);
                    break;
            }
            CallOnChanged();

            return true;
        }

        public bool SpendMoney(Price price, GameCategory category, GameScreen screen, string itemId)
        {
            return SpendMoney(price.priceType, price.priceValue, category, screen, itemId);
        }
    }
}
