/*
 * Serializable per-player progress across planets: the unlocked planets, which one is current, and
 * a player-wide list of creature ids ever spawned. PlanetSave holds each planet's board contents
 * (creature ids and bubble count). It also holds the planet's own collection, purchase counts,
 * unlocked epochs, upgrade levels and merge counter, and prices creatures from them. A lookup
 * dictionary by planet id sits beside the serialized list. Init must rebuild it after loading,
 * before CurrentPlanet or GetPlanet are used. Mutating methods call Core.Player.CallOnChanged, so
 * listeners and the save version see each change.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clicker
{
    [Serializable]
    public class PlanetsSave
    {
        public List<PlanetSave> planets;
        public List<int> collection; // Id of creatures that were spawned

        public int currentPlanetId;

        /// <summary>
        /// The dictionary is private and derived from planets, so Init has to refill it once the
        /// list is filled from saved data.
        /// </summary>
        private Dictionary<int, PlanetSave> planetsDic;

        [JsonIgnore]
        public PlanetSave CurrentPlanet => planetsDic[currentPlanetId];

        [JsonIgnore]
        public PlanetSave LastPlanet => planets[planets.Count - 1];
    
        public PlanetsSave()
        {
            planetsDic = new Dictionary<int, PlanetSave>();
            collection = new List<int>();
            planets = new List<PlanetSave>();
        }

        public void Init()
        {
            planetsDic = new Dictionary<int, PlanetSave>();
            foreach (PlanetSave planet in planets)
            {
                // Add throws ArgumentException if two saved planets share a planetId.
                planetsDic.Add(planet.planetId, planet);
            }
        }

        public void AddBubble()
        {
            CurrentPlanet.bubbles++;
            Core.Player.CallOnChanged();
        }

        public void RemoveCreature(int id)
        {
            // List.Remove drops only the first matching id, so one of several identical creatures
            // goes.
            CurrentPlanet.creatures.Remove(id);
            Core.Player.CallOnChanged();
        }

        public void RemoveBubble()
        {
            // There is no floor at zero here; EpochController.DespawnBubble only calls this while
            // its own count is positive.
            CurrentPlanet.bubbles--;
            Core.Player.CallOnChanged();
        }

        public PlanetSave GetPlanet(int id)
        {
            return planetsDic[id];
        }

        public void AddPlanet(int id, bool callEvent = true)
        {
            // Both the dictionary and the list are checked, so a duplicate id is ignored even if
            // the dictionary has not been rebuilt yet.
            if (planetsDic.ContainsKey(id))
            {
                return;
            }

            foreach (PlanetSave item in planets)
            {
                if (item.planetId == id)
                {
                    return;
                }
            }

            PlanetSave planetSave = new PlanetSave(id);
            Core.Analytics.SendEpochUnlockEvent(1, id);
            planets.Add(planetSave);
            planetsDic.Add(id, planetSave);

            Core.Analytics.SendPlanetUnlockEvent(id);

            // DefaultStart passes false, so no change event or version bump fires while the
            // default save is built.
            if (callEvent && Core.Player != null)
            {
                Core.Player.CallOnChanged();
            }
        }

        public void SetCurrentPlanet(int id, bool callEvent = true)
        {
            currentPlanetId = id;
            // Does not check that the id was added; CurrentPlanet fails later for an unknown id.
            if (callEvent && Core.Player != null)
            {
                Core.Player.CallOnChanged();
            }
        }


        public bool HasPlanet(int id)
        {
            // Scans the list rather than the dictionary, so it works before Init.
            foreach (var item in planets)
            {
                if (item.planetId == id)
                {
                    return true;
                }
            }
            return false;
        }
    }


    [Serializable]
    public class PlanetSave
    {
        public int planetId;

        /// <summary>
        /// Creature ids currently on the board, repeated when there are duplicates.
        /// </summary>
        public List<int> creatures;
        public List<CreaturesPurchaseSave> creaturePurchases;
        /// <summary>
        /// Creature ids in the order they were first spawned on this planet; purchase availability
        /// depends on that order.
        /// </summary>
        public List<int> collection;
        /// <summary>
        /// Unlocked epoch ids; every new planet starts with epoch 1.
        /// </summary>
        public List<int> epochs;
        public int bubbles;
        public List<UpgradeProgressData> upgradesProgress;

        public int mergeProgress;

        [JsonIgnore]
        private List<int> availableCreaturesForPurchase = new List<int>();

        public PlanetSave(int id)
        {
            planetId = id;
            epochs = new List<int> { 1 };
            creatures = new List<int>();
            bubbles = 0;
            creaturePurchases = new List<CreaturesPurchaseSave>();
            collection = new List<int>();
            upgradesProgress = new List<UpgradeProgressData>();
        }

        public void AddCreature(int id)
        {
            creatures.Add(id);
            // The player-wide collection is checked first. Only a creature never seen on any
            // planet raises OnNewCreatureInCollection and may unlock the starter pack.
            if (!Core.Player.PlanetsSave.collection.Contains(id))
            {
                Core.Player.PlanetsSave.collection.Add(id);
                Core.Player.CallOnNewCreatureInCollection(id);

                // starter pack unlocking 
                if (id >= 8 && Core.Time.Initialized && Core.Player.Timers.starterPackTime == 0)
                {
                    // The server time of unlocking is stored once. This needs an id of 8 or more,
                    // known server time, and no time stored yet (0 means unset).
                    Core.Player.Timers.starterPackTime = Core.Time.serverTime.Ticks;

                    Core.UI.game.starterPackButton.Init();

                    // The PlayerPrefs key makes the popup show at most once per device, 3 seconds
                    // after unlocking; DefaultStart's DeleteAll clears it.
                    if (!UnityEngine.PlayerPrefs.HasKey("starterpack"))
                    {
                        Core.WaitBefore(3.0f, () =>
                        {
                            UnityEngine.PlayerPrefs.SetInt("starterpack", 1);
                            Core.UI.starterPackPopup.Show();
                        });
                    }
                }
            }
            // First spawn on this planet: shows the new-creature popup for any id but 1 and sends
            // the unlock event with the creature's rank.
            if (!collection.Contains(id))
            {
                collection.Add(id);

                if (id != 1)
                {
                    Core.UI.newCreature.Show(id);
                }

                CreatureData cd = Core.GameData.Creatures.Get(id);
                Core.Analytics.SendMonsterUnlockEvent(id, planetId, cd.creatureRank);
            }

            // Fires even when neither collection changed.
            Core.Player.CallOnChanged();
        }

        /// <summary>
        /// Offers the collection entries that sit at least distance places before the end. For
        /// example, take creaturePurchaseDistance 3 and collection [1,2,3,4,5,6]. Six entries keep
        /// distance 3, so positions 0, 1 and 2 pass (2 + 3 &lt; 6) and [1,2,3] is returned. With
        /// four entries the distance drops to 2, and only the first two pass.
        /// </summary>
        public List<int> GetAvailableForPurchaseCreatures()
        {
            List<int> creaturesForPurchase = availableCreaturesForPurchase ?? new List<int>();
            creaturesForPurchase.Clear();

            int lenCollection = collection.Count;
            if (lenCollection == 0)
            {
                // An empty collection yields an empty list, even on later planets.
                return creaturesForPurchase;
            }

            int lastSpawnedCreature = collection[collection.Count - 1];
            int distance = Core.GameData.Gameplay.creaturePurchaseDistance;
            if (lenCollection <= 4)
            {
                distance--;
            }

            foreach (int item in collection)
            {
                int index = Core.Player.PlanetsSave.CurrentPlanet.collection.IndexOf(item);
                if (index + distance < lenCollection)
                {
                    creaturesForPurchase.Add(item);
                }
            }

            // On planets after the first, creature 1 is offered when nothing else qualifies.
            if (creaturesForPurchase.Count == 0)
            {
                if (planetId > 1)
                {
                    creaturesForPurchase.Add(1);
                }
            }

            return creaturesForPurchase;
        }

        /// <summary>
        /// The price is basicCreaturePriceSoft × pricesFactorSoft × (E^rank / 100^rank) × (P^n /
        /// 100^n). E and P are evolutionBaseSoft and purchasesBaseSoft times 100, truncated to
        /// integers, and n is the creature's soft purchases on this planet. Both ratios use integer
        /// division, so evolutionBaseSoft 1.5 with rank 2 gives 22500 / 10000 = 2, not 2.25. With
        /// no purchases the second ratio is 1.
        /// </summary>
        public Price GetCreatureSoftPriceWithMultiplier(int creatureId)
        {
            int purchasesCurrentCreature = GetCreaturePurchasesSoft(creatureId);
            CreatureData creatureData = Core.GameData.Creatures.Get(creatureId);
            PlanetData planetData = Core.GameData.Planets.GetPlanet(Core.Player.PlanetsSave.currentPlanetId);

            System.Numerics.BigInteger priceValue = Core.GameData.Planets.basicCreaturePriceSoft;

            Price price = new Price();
            price.priceType = MoneyType.Soft;
            System.Numerics.BigInteger divider1 = new System.Numerics.BigInteger(planetData.evolutionBaseSoft * 100.0f);
            System.Numerics.BigInteger pow0 = System.Numerics.BigInteger.Pow(100, creatureData.creatureRank);
            System.Numerics.BigInteger pow1 = System.Numerics.BigInteger.Pow(divider1, creatureData.creatureRank);
            System.Numerics.BigInteger divider2 = new System.Numerics.BigInteger(planetData.purchasesBaseSoft * 100.0f);

            System.Numerics.BigInteger pow2 = System.Numerics.BigInteger.Pow(100, purchasesCurrentCreature);
            System.Numerics.BigInteger pow3 = System.Numerics.BigInteger.Pow(divider2, purchasesCurrentCreature);

            price.priceValue = priceValue * planetData.pricesFactorSoft * (pow1 / pow0) * (pow3 / pow2);

            if (Core.Boosters.IsCreaturesDiscountActive)
            {
                // The 25% discount rounds down before multiplying: 10 becomes 2 × 3 = 6, and 3
                // becomes 0, which is raised to a minimum price of 1.
                price.priceValue = (price.priceValue / 4) * 3;

                if (price.priceValue == 0)
                {
                    price.priceValue = 1;
                }
            }

            return price;
        }

        public Price GetCreatureHardPriceWithMultiplier(int creatureId)
        {
            int purchasesCurrentCreature = GetCreaturePurchasesHard(creatureId);
            CreatureData creatureData = Core.GameData.Creatures.Get(creatureId);
            PlanetData planetData = Core.GameData.Planets.GetPlanet(Core.Player.PlanetsSave.currentPlanetId);

            Price price = new Price();
            price.priceType = MoneyType.Hard;
            // Each ten hard purchases add one by integer division, so 25 purchases add 2.
            price.priceValue = creatureData.basePriceHard + planetData.creaturePriceIncreaseHard + purchasesCurrentCreature / 10;

            if (Core.Boosters.IsCreaturesDiscountActive)
            {
                price.priceValue = (price.priceValue / 4) * 3;

                if (price.priceValue == 0)
                {
                    price.priceValue = 1;
                }
            }

            return price;
        }

        public int GetCreaturePurchasesSoft(int creatureId)
        {
            // The first matching entry wins; a creature never bought returns 0.
            foreach (CreaturesPurchaseSave item in creaturePurchases)
            {
                if (item.id == creatureId)
                {
                    return item.s;
                }
            }
            return 0;
        }

        public int GetCreaturePurchasesHard(int creatureId)
        {
            foreach (CreaturesPurchaseSave item in creaturePurchases)
            {
                if (item.id == creatureId)
                {
                    return item.h;
                }
            }
            return 0;
        }

        /// <summary>
        /// Increments the existing entry, or creates one starting at 1 in the chosen currency, so
        /// each creature id keeps one entry.
        /// </summary>
        public void AddCreaturePurchase(int creatureId, bool isSoft)
        {
            foreach (CreaturesPurchaseSave item in creaturePurchases)
            {
                if (item.id == creatureId)
                {
                    if (isSoft)
                    {
                        item.s++;
                    }
                    else
                    {
                        item.h++;
                    }
                    Core.Player.CallOnChanged();
                    return;
                }
            }

            CreaturesPurchaseSave newItem = new CreaturesPurchaseSave();
            newItem.id = creatureId;
            if (isSoft)
            {
                newItem.s = 1;
            }
            else
            {
                newItem.h = 1;
            }
            creaturePurchases.Add(newItem);
            Core.Player.CallOnChanged();
        }

        public void AddEpoch(int epoch)
        {
            // Epochs already unlocked are ignored, so the popup and analytics event fire once per
            // epoch per planet.
            if (epochs.Contains(epoch))
            {
                return;
            }
            // Fires no change event, unlike most mutators here.
            epochs.Add(epoch);
            Core.UI.newCreature.SetNewEpochId(epoch);
            Core.Analytics.SendEpochUnlockEvent(epoch, planetId);
        }

        // --- UPGRADES ---

        public UpgradeProgressData GetUpgradeProgress(UpgradeType upgradeType)
        {
            // A missing entry is created at upgradeIndex 0 and stored, so even a read can add an
            // entry and bump the player version.
            foreach (UpgradeProgressData prog in upgradesProgress)
            {
                if (prog.upgradeType == upgradeType)
                {
                    return prog;
                }
            }
            UpgradeProgressData data = new UpgradeProgressData();
            data.upgradeType = upgradeType;
            upgradesProgress.Add(data);
            Core.Player.CallOnChanged();
            return data;
        }

        public void Upgrade(UpgradeType upgradeType)
        {
            foreach (UpgradeProgressData prog in upgradesProgress)
            {
                if (prog.upgradeType == upgradeType)
                {
                    prog.upgradeIndex++;
                    Core.Analytics.SendUpgradeEvent(upgradeType, prog.upgradeIndex, planetId);
                    Core.Player.CallOnChanged();
                    return;
                }
            }
            UpgradeProgressData data = new UpgradeProgressData();
            data.upgradeType = upgradeType;
            // The first upgrade creates the entry at level 1, the same as one increment from 0.
            data.upgradeIndex = 1;
            upgradesProgress.Add(data);
            Core.Player.CallOnChanged();
        }

        // --- MERGE BONUS ---

        public void AddMergeProgress()
        {
            // Nothing is counted until the MergeBonus upgrade, read from the current planet,
            // reaches level 1.
            UpgradeProgressData prog = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.MergeBonus);
            if (prog.upgradeIndex > 0)
            {
                mergeProgress++;
                UpgradeData upgradeData = Core.GameData.Upgrades.UpgradeByType(UpgradeType.MergeBonus);
                int totalNeededForMergeBonus = upgradeData.TotalValue(prog.upgradeIndex);
                // With a threshold of 5, the fifth counted merge resets the counter to 0 and
                // raises OnMergeBonus.
                if (mergeProgress >= totalNeededForMergeBonus)
                {
                    mergeProgress = 0;
                    Core.Player.CallOnMergeBonus();
                }
                Core.Player.CallOnChanged();
            }
        }

        public int GetMergeProgress()
        {
            return mergeProgress;
        }

        public bool HasAnyUpgradesAvailable()
        {
            // An upgrade counts as available once its unlock creature is in this planet's
            // collection.
            foreach (UpgradeData data in Core.GameData.Upgrades.upgrades)
            {
                if (collection.Contains(data.unlockCreatureId))
                {
                    return true;
                }
            }
            return false;
        }

        public int GetAvailableUpgradesNumber()
        {
            int num = 0;
            foreach (UpgradeData data in Core.GameData.Upgrades.upgrades)
            {
                if (collection.Contains(data.unlockCreatureId))
                {
                    num++;
                }
            }
            return num;
        }
    }

    [Serializable]
    public class UpgradeProgressData
    {
        public UpgradeType upgradeType;
        /// <summary>
        /// 0 means never upgraded; GetUpgradeProgress creates entries at 0 and Upgrade creates them
        /// at 1.
        /// </summary>
        public int upgradeIndex;
    }

    [Serializable]
    public class CreaturesPurchaseSave
    {
        public int id;
        public int s; // soft purchases
        public int h; // hard purchases
    }
}
