/*
 * Loads the game's static configuration from JSON text assets under Resources/Data with
 * Newtonsoft.Json and builds lookup tables over it. GameData.Init deserializes seven sections,
 * then calls each section's Init to index its array by id or type. Those lookups throw on a
 * missing key rather than returning null. Large amounts arrive as strings and become BigInteger in
 * [OnDeserialized] callbacks. Several methods read live state through Core, such as the current
 * planet, VIP status and the player, so their results follow the player's progress.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Clicker
{
    /// <summary>
    /// Holds one deserialized object per data section; the fields stay null until Init runs.
    /// </summary>
    public class GameData
    {
        public AppStoreData AppStore;
        public GameplayData Gameplay;
        public CreaturesData Creatures;
        public EpochsData Epochs;
        public UpgradesData Upgrades;
        public PlanetsData Planets;
        public MissionsData Missions;

        /// <summary>
        /// All sections are deserialized before any is indexed. Creatures.Init runs before
        /// Epochs.Init because epoch setup looks up creatures through Core.GameData.Creatures to
        /// mark final forms.
        /// </summary>
        public void Init()
        {
            AppStore = loadJsonData<AppStoreData>("Data/AppStore");
            Gameplay = loadJsonData<GameplayData>("Data/Gameplay");
            Creatures = loadJsonData<CreaturesData>("Data/Creatures");
            Epochs = loadJsonData<EpochsData>("Data/Epochs");
            Upgrades = loadJsonData<UpgradesData>("Data/Upgrades");
            Planets = loadJsonData<PlanetsData>("Data/Planets");
            Missions = loadJsonData<MissionsData>("Data/Missions");

            Creatures.Init();
            Epochs.Init();
            Upgrades.Init();
            AppStore.Init();
            Planets.Init();
            Missions.Init();
        }

        private T loadJsonData<T>(string path)
        {
            // Resources.Load returns null for a missing asset, so a wrong path fails with a
            // NullReferenceException on .text. Malformed JSON throws from JsonConvert.
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            T data = JsonConvert.DeserializeObject<T>(textAsset.text);
            return data;
        }

        /// <summary>
        /// Linear scan returning the first product whose PlatformStoreId equals platformId, or null
        /// when none matches.
        /// </summary>
        public AppStoreProduct GetAppStoreProductByPlatformId(string platformId)
        {
            foreach (AppStoreProduct appStoreProduct in AppStore.inAppProducts)
            {
                if (appStoreProduct.PlatformStoreId == platformId)
                {
                    return appStoreProduct;
                }
            }

            return null;
        }

        public InGameProduct GetInGameProductById(string id)
        {
            foreach (InGameProduct inGameProduct in AppStore.inGameProducts)
            {
                if (inGameProduct.id == id)
                {
                    return inGameProduct;
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match linear search, but on the product's own id rather than its store id.
        /// </summary>
        public AppStoreProduct GetAppStoreProductById(string id)
        {
            foreach (AppStoreProduct appStoreProduct in AppStore.inAppProducts)
            {
                if (appStoreProduct.id == id)
                {
                    return appStoreProduct;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Creature list plus an id index built by Init. Init throws ArgumentException on a duplicate
    /// id, and Get throws KeyNotFoundException for an unknown one.
    /// </summary>
    [System.Serializable]
    public class CreaturesData
    {
        public CreatureData[] creatures;

        Dictionary<int, CreatureData> creaturesDic { get; set; }

        public void Init()
        {
            creaturesDic = new Dictionary<int, CreatureData>();
            
            foreach (CreatureData data in creatures)
            {
                creaturesDic.Add(data.id, data);
            }
        }

        public CreatureData Get(int id)
        {
            return creaturesDic[id];
        }

    }

    /// <summary>
    /// Epochs form a tree by level, with nextEpochs listing each epoch's children. Init derives
    /// each child's PrevEpochId parent link and builds indexes by id, by creature and by level.
    /// </summary>
    [System.Serializable]
    public class EpochsData
    {
        public EpochData[] epochs;

        Dictionary<int, EpochData> epochById { get; set; }

        Dictionary<int, EpochData> epochByCreature { get; set; }

        Dictionary<int, List<EpochData>> epochsByLevel { get; set; }

        public void Init()
        {
            epochById = new Dictionary<int, EpochData>();
            epochByCreature = new Dictionary<int, EpochData>();
            epochsByLevel = new Dictionary<int, List<EpochData>>();

            foreach (EpochData data in epochs)
            {
                // A duplicate epoch id, or a creature listed in two epochs, makes Dictionary.Add
                // throw, so each creature belongs to exactly one epoch.
                epochById.Add(data.id, data);

                if (!epochsByLevel.ContainsKey(data.epochLevel))
                    epochsByLevel.Add(data.epochLevel, new List<EpochData>());
                epochsByLevel[data.epochLevel].Add(data);                                

                foreach (int creature in data.creatures)
                {
                    epochByCreature.Add(creature, data);
                }
                // An epoch with no successors is a leaf, and its first creature is flagged as a
                // final form; this needs the creature list to be non-empty.
                if (data.nextEpochs == null || data.nextEpochs.Count == 0)
                {
                    CreatureData creature = Core.GameData.Creatures.Get(data.creatures[0]);
                    creature.IsFinalForm = true;
                }
            }

            // This second pass runs after every level list is complete. An epoch at level n takes
            // as parent the first level n-1 epoch that lists it in nextEpochs. Level 1 epochs, and
            // any epoch with no such parent, keep PrevEpochId 0. An epoch above level 1 whose
            // level below has no epochs throws KeyNotFoundException.
            foreach (var epoch in epochs)
            {
                if (epoch.epochLevel == 1)
                    continue;
                foreach (var prevEpochAtLevel in epochsByLevel[epoch.epochLevel - 1] )
                {
                    if(prevEpochAtLevel.nextEpochs.Contains(epoch.id))
                    {
                        epoch.PrevEpochId = prevEpochAtLevel.id;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the creature after id by walking epochs in array order, not through nextEpochs. It
        /// returns the next creature in the same epoch, or else the first creature of the following
        /// array entry. With epochs [{1,2},{3}], id 1 gives 2 and id 2 gives 3. Id 3 and unknown
        /// ids return false with nextCreatureId -1.
        /// </summary>
        public bool GetNextCreature(int id, out int nextCreatureId)
        {
            nextCreatureId = -1;
            for(int epochIndex = 0; epochIndex < epochs.Length; epochIndex++)
            {
                var epoch = epochs[epochIndex];
                int creaturesCount = epoch.creatures.Count;
                for(int creatureIndex = 0; creatureIndex < creaturesCount; creatureIndex++)
                {
                    if (epoch.creatures[creatureIndex] == id)
                    {
                        if(creatureIndex < creaturesCount - 1)
                        {
                            nextCreatureId = epoch.creatures[creatureIndex + 1];
                            return true;
                        }
                        else
                        {
                            if (epochIndex < epochs.Length - 1)
                            {
                                nextCreatureId = epochs[epochIndex + 1].creatures[0];
                                return true;
                            }
                            else
                                return false;
                        }
                    }
                }
            }

            return false;
        }

        public EpochData GetById(int id)
        {
            return epochById[id];
        }

        public EpochData GetByCreatureId(int id)
        {
            return epochByCreature[id];
        }

        /// <summary>
        /// Counts epochs along the chain from epochs[0], always following nextEpochs[0]; a chain
        /// 10→11→12 gives 3. Other branches are not counted.
        /// </summary>
        public int GetEpochsDepth()
        {
            int count = 0;
            EpochData epochData = epochs[0];
            while(epochData != null)
            {
                count++;
                if (epochData.nextEpochs != null && epochData.nextEpochs.Count > 0)
                    epochData = Core.GameData.Epochs.GetById(epochData.nextEpochs[0]);
                else
                    epochData = null;
            }
            return count;
        }

        /// <summary>
        /// Builds the branch through withEpochId from root to leaf. It follows nextEpochs[0]
        /// forward, then PrevEpochId backward, prepending each parent. For 1→2→3 and withEpochId 2,
        /// the forward walk gives [2,3] and the backward walk makes it [1,2,3].
        /// </summary>
        public List<int> GetEpochsList(int withEpochId)
        {
            List<int> result = new List<int>();
            int depth = GetEpochsDepth();
            EpochData currentEpoch = Core.GameData.Epochs.GetById(withEpochId);
            EpochData epochData = currentEpoch;
            while (epochData != null)
            {
                result.Add(epochData.id);
                if (epochData.nextEpochs != null && epochData.nextEpochs.Count > 0)
                    epochData = Core.GameData.Epochs.GetById(epochData.nextEpochs[0]);
                else
                    epochData = null;
            }
            epochData = currentEpoch;
            // Stops at PrevEpochId 0, the value Init leaves on level 1 epochs and on epochs
            // without a parent.
            while(epochData.PrevEpochId != 0)
            {
                epochData = Core.GameData.Epochs.GetById(epochData.PrevEpochId);
                result.Insert(0, epochData.id);
            }
           

            return result;
        }

    }

    [System.Serializable]
    public class PlanetsData
    {
        public BigInteger basicPlanetPriceSoft;
        public BigInteger basicCreaturePriceSoft;
        public PlanetData[] planets;

        Dictionary<int, PlanetData> planetsDic;

        public string basicPlanetPriceSoftStr;
        public string basicCreaturePriceSoftStr;
        public void Init()
        {
            planetsDic = new Dictionary<int, PlanetData>();

            foreach (PlanetData data in planets)
            {
                planetsDic.Add(data.id, data);
            }
        }

        public PlanetData GetPlanet(int id)
        {
            return planetsDic[id];
        }


        /// <summary>
        /// Runs after Newtonsoft fills the object. BigInteger.Parse throws if a Str field is
        /// missing or is not a plain integer, which aborts loading the whole section.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            basicPlanetPriceSoft = BigInteger.Parse(basicPlanetPriceSoftStr);
            basicCreaturePriceSoft = BigInteger.Parse(basicCreaturePriceSoftStr);
        }
    }

    [System.Serializable]
    public class PlanetData
    {
        public int id;
        public string planetName;
        public string priceFactorSoftStr;
        public string incomeFactorSoftStr;
        public float evolutionBaseSoft;
        public float purchasesBaseSoft;
        public int creaturePriceIncreaseHard;

        public BigInteger pricesFactorSoft;
        public BigInteger incomeFactorSoft;

        /// <summary>
        /// Looks up its own id again in Core.GameData.Planets and multiplies that entry's
        /// pricesFactorSoft by basicPlanetPriceSoft: factor 3 and base 1000 give a soft price of
        /// 3000.
        /// </summary>
        public Price GetPrice()
        {
            PlanetData planetData = Core.GameData.Planets.GetPlanet(id);
            Price price = new Price
            {
                priceType = MoneyType.Soft,
                priceValue = planetData.pricesFactorSoft * Core.GameData.Planets.basicPlanetPriceSoft,
            };
            return price;
        }
        
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            pricesFactorSoft = BigInteger.Parse(priceFactorSoftStr);
            incomeFactorSoft = BigInteger.Parse(incomeFactorSoftStr);
        }
    }
    /// <summary>
    /// Upgrade definitions indexed by UpgradeType, one per type. Duplicate types throw in Init, and
    /// missing types throw in UpgradeByType.
    /// </summary>
    [System.Serializable]
    public class UpgradesData
    {
        public UpgradeData[] upgrades;

        Dictionary<UpgradeType, UpgradeData> upgradesDic;
        public void Init()
        {
            upgradesDic = new Dictionary<UpgradeType, UpgradeData>();

            foreach (UpgradeData data in upgrades)
            {
                upgradesDic.Add(data.upgradeType, data);
            }
        }

        public UpgradeData UpgradeByType(UpgradeType type)
        {
            return upgradesDic[type];
        }
    }

    [System.Serializable]
    public class UpgradeData
    {
        public UpgradeType upgradeType;
        public UpgradeStep[] steps;
        public int unlockCreatureId; 
        
        /// <summary>
        /// Cumulative value up to and including step upgradeIndex, capped at the last step. With
        /// step values 5, 10, 20, index 1 gives 15, index 9 gives 35 and a negative index gives 0.
        /// </summary>
        public int TotalValue(int upgradeIndex)
        {
            int value = 0;
            for (int i = 0; i <= upgradeIndex && i < steps.Length; i++)
            {
                value += steps[i].value;
            }
            
            return value;
        }
    }

    [System.Serializable]
    public class UpgradeStep
    {   
        public Price price;
        public int value;

        public Price GetPrice()
        {
            // Builds a new Price so the configured step price is not changed. BigInteger is a
            // value type, so scaling the copy leaves this.price intact.
            Price price = new Price();
            price.priceType = this.price.priceType;
            price.priceValue = this.price.priceValue;
            // Only soft prices scale with the current planet: a 100 soft step on a planet with
            // factor 4 costs 400, while hard prices stay as configured.
            if (price.priceType == MoneyType.Soft)
            {
                PlanetData currentPlanetData = Core.GameData.Planets.GetPlanet(Core.Player.PlanetsSave.currentPlanetId);
                price.priceValue *= currentPlanetData.pricesFactorSoft;
            }
            return price;
        }
    }

    /// <summary>
    /// One node of the epoch tree. nextEpochs and creatures come from JSON, PrevEpochId is set by
    /// EpochsData.Init, and sprites load on first use.
    /// </summary>
    [System.Serializable]
    public class EpochData
    {
        public int id;
        public string epochName;
        public List<int> nextEpochs;
        public List<int> creatures;
        public int epochLevel;

        Dictionary<int, Sprite> spritesByPlanetsIds;
        /// <summary>
        /// Caches one sprite per planet, loaded from EpochSprites/planet{planetId}/{id}. A missing
        /// sprite is cached as null and never retried.
        /// </summary>
        public Sprite EpochSprite(int planetId)
        {
            if(spritesByPlanetsIds == null)
            {
                spritesByPlanetsIds = new Dictionary<int, Sprite>();
            }

            if(!spritesByPlanetsIds.ContainsKey(planetId))
            {
                spritesByPlanetsIds.Add(planetId, Resources.Load<Sprite>("EpochSprites/planet" + planetId + "/" + id));
            }

            return spritesByPlanetsIds[planetId];
        }

        public int PrevEpochId { get; set; }

        /// <summary>
        /// The icon depends only on the epoch level and loads from EpochIcons/{epochLevel}. Unlike
        /// EpochSprite, a null result is retried on every access.
        /// </summary>
        public Sprite EpochIcon
        {
            get
            {
                if (icon == null)
                {
                    icon = Resources.Load<Sprite>("EpochIcons/" + epochLevel);
                }
                return icon;
            }
        }

        private Sprite icon { get; set; }
    }

    /// <summary>
    /// Static creature definition. IsFinalForm is set by EpochsData.Init for the first creature of
    /// each leaf epoch.
    /// </summary>
    [System.Serializable]
    public class CreatureData
    {
        public int id;
        public string creatureName;
        public int creatureRank;
        public int basePriceHard;
        public BigInteger basicIncomeSoft;

        public string basicIncomeSoftStr;

        public bool IsFinalForm { get; set; }

        Sprite sprite { get; set; }

        public Sprite CreatureSprite
        {
            get
            {
                if (sprite == null)
                {
                    sprite = Resources.Load<Sprite>("CreaturesSprites/" + id);
                }
                return sprite;
            }
        }

        /// <summary>
        /// Per-second soft income on the player's current planet: basicIncomeSoft times the
        /// planet's incomeFactorSoft, times the integer VIP softMoneyIncomeBonus while VIP is
        /// active. Income 5 on a factor 10 planet yields 50, or 100 with a VIP bonus of 2.
        /// </summary>
        public BigInteger  GetSoftPerSecond()
        {
            PlanetData currentPlanetData = Core.GameData.Planets.GetPlanet(Core.Player.PlanetsSave.currentPlanetId);

            BigInteger totalResult = basicIncomeSoft * currentPlanetData.incomeFactorSoft;
            if (Core.Store.VipActive)
            {
                return totalResult * Core.GameData.AppStore.vip.softMoneyIncomeBonus;
            }
            else
            {
                return totalResult;
            }
        }

     

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            basicIncomeSoft = BigInteger.Parse(basicIncomeSoftStr);
        }
    }

    [System.Serializable]
    public class AppStoreData
    {
        public AppStoreProduct[] inAppProducts;
        public InGameProduct[] inGameProducts;
        public Reward hardAdsBonusReward;
        public BoosterData[] boosters;
        public VipData vip;

        Dictionary<BoosterType, BoosterData> boostersDic;

        public void Init()
        {
            boostersDic = new Dictionary<BoosterType, BoosterData>();
            foreach(var d in boosters)
            {
                boostersDic.Add(d.boosterType, d);
            }
        }

        public BoosterData GetBooster(BoosterType type)
        {
            return boostersDic[type];
        }
    }

    [System.Serializable]
    public class VipData
    {
        public float hardMoneyBonus;
        public int softMoneyIncomeBonus;
        public int hardMoneyDailyBonus;
    }

    [System.Serializable]
    public class BoosterData
    {
        public BoosterType boosterType;
        public Price price;
        public int durationSeconds;
    }

    /// <summary>
    /// A cost whose amount travels in JSON as the string priceValueStr and is held in memory as
    /// priceValue.
    /// </summary>
    [System.Serializable]
    public class Price
    {
        public MoneyType priceType;
        
        public string priceValueStr;
        public BigInteger priceValue { get; set; }
        
        /// <summary>
        /// Copies the BigInteger into the string before writing, so a serialized Price carries its
        /// current amount.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            priceValueStr = priceValue.ToString();
        }
        
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Unlike Reward, a missing or empty priceValueStr makes Parse throw here.
            priceValue = BigInteger.Parse(priceValueStr);
        }
    }


    [System.Serializable]
    public class Reward
    {
        public RewardType type;

        public string valueStr;
        public BigInteger value { get; set; }
        public int valueInt;

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            valueStr = value.ToString();
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // An empty or absent valueStr is accepted and leaves value at 0, as suits reward types
            // such as NoAds whose handling never reads value.
            if(!string.IsNullOrEmpty(valueStr))
                value = BigInteger.Parse(valueStr);
        }

        /// <summary>
        /// Applies the reward to Core.Player and always returns true; types not handled in the
        /// switch do nothing.
        /// </summary>
        public bool Take(bool fromInApp = false)
        {
            switch (type)
            {
                case RewardType.MoneyHard:
                    // The VIP hard bonus applies only to in-app rewards. The float multiplier
                    // becomes a whole percentage, and the code multiplies before dividing: value 7
                    // with bonus 1.5 gives 7 * 150 / 100 = 10, with the fraction truncated.
                    if (fromInApp && Core.Store.VipActive)
                    {
                        Core.Player.AddMoney(MoneyType.Hard, value * (int)(Core.GameData.AppStore.vip.hardMoneyBonus * 100) / 100);
                    }
                    else
                    {
                        Core.Player.AddMoney(MoneyType.Hard, value);
                    }
                    break;
                case RewardType.MoneySoft:
                    Core.Player.AddMoney(MoneyType.Soft, value);
                    break;

                case RewardType.NoAds:
                    Core.Player.NoAds = 1;
                    break;
                case RewardType.MoneySoftBySoftSpeed:
                    // Scales value by the current soft income speed read from
                    // GameManager.gameController.
                    Core.Player.AddMoney(MoneyType.Soft, value * GameManager.gameController.MoneySoftSpeed);
                    break;
                case RewardType.MaxCreature:
                    // Adds another copy of the creature stored last in the last planet's
                    // collection, so the collection must not be empty.
                    int count = Core.Player.PlanetsSave.LastPlanet.collection.Count;
                    int creatureId = Core.Player.PlanetsSave.LastPlanet.collection[count - 1];
                    Core.Player.PlanetsSave.LastPlanet.AddCreature(creatureId);
                    GameManager.UpdateCurrentPlanet();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Only the two money types have an icon; every other type returns null.
        /// </summary>
        public Sprite icon
        {
            get
            {
                switch (type)
                {
                    case RewardType.MoneyHard: return Core.GameSettings.Icons.HardMoneyBig;
                    case RewardType.MoneySoft: return Core.GameSettings.Icons.SoftMoneyBig;
                    default: return null;
                }
            }
        }

        public string name
        {
            get
            {
                switch (type)
                {
                    case RewardType.MoneyHard: return "Gems";
                    case RewardType.MoneySoft: return "Coins";
                    case RewardType.NoAds: return "No ads";
                    default:
                        return string.Empty;
                }
            }
        }
    }

    [System.Serializable]
    public class InGameProduct
    {
        public Reward[] rewards;

        public string id;
        public Price price;
    }

    [System.Serializable]
    public class AppStoreProduct
    {
        public Reward[] rewards;
        
        public string id;
        public string androidId;
        public string iosId;

        public ProductType productType;
        /// <summary>
        /// Returns androidId regardless of platform, and GetAppStoreProductByPlatformId compares
        /// against this value.
        /// </summary>
        public string PlatformStoreId
        {
            get
            {
                return androidId;
            }
        }

    }

    [System.Serializable]
    public class GameplayData
    {
        public int creaturePurchaseDistance;
        public int adsCreaturePurchasesPerSession;
        public int boostersCreatureLock;
        public int mapCreatureLock;
    }

    [System.Serializable]
    public class QuestData
    {   
        public int id;

        public QuestType questType;
        public int targetNumber;

        public Reward reward;
    }

    /// <summary>
    /// Missions indexed by id. Duplicate ids throw in Init, and unknown ids throw in GetMission.
    /// </summary>
    [System.Serializable]
    public class MissionsData
    {
        public MissionData[] missions;

        Dictionary<int, MissionData> missionsDic;

        public void Init()
        {
            missionsDic = new Dictionary<int, MissionData>();
            foreach (MissionData data in missions)
            {
                missionsDic.Add(data.id, data);
            }
        }

        public MissionData GetMission(int id)
        {
            return missionsDic[id];
        }
    }

    [System.Serializable]
    public class MissionData
    {
        public int id;
        public int durationSeconds;
        public string missionName;
        public Reward[] rewards;

        Sprite sprite { get; set; }

        /// <summary>
        /// Every mission shows the same default icon, loaded once per mission object on first
        /// access.
        /// </summary>
        public Sprite MissionSprite
        {
            get
            {
                if(sprite == null)
                {
                    sprite = Resources.Load<Sprite>("MissionIcons/default");
                }
                return sprite;
            }
        }
    }
}
