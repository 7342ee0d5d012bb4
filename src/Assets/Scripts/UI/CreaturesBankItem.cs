using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary> Item of creatures panel</summary>
    public class CreaturesBankItem : MonoBehaviour
    {
        /// <summary> Upgrade for ... soft money</summary>
        [SerializeField]
        private Button softBtn;
        /// <summary> Upgrade for ... hard money</summary>
        [SerializeField]
        private Button hardBtn;
        /// <summary> Upgrade by ads</summary>
        [SerializeField]
        private Button adsBtn;
        /// <summary> Soft price text field</summary>
        [SerializeField]
        private Text softPriceField;
        /// <summary> Hard price text field</summary>
        [SerializeField]
        private Text hardPriceField;
        /// <summary> Name text field</summary>
        [SerializeField]
        private Text nameField;
        /// <summary> Speed soft bonus field</summary>
        [SerializeField]
        private Text softSpeedField;
        /// <summary> Purchase number text field</summary>
        [SerializeField]
        private Text purchasesNumberField;
        /// <summary> Icon image</summary>
        [SerializeField]
        private Image iconImage;
        /// <summary> Price disabler for current creature</summary>
        [SerializeField]
        private PurchaseButtonDisabler buttonDisabler;

        /// <summary> How many times creatures bought with ads in this session </summary>
        private static int adsPurchases = 0;

        /// <summary> Link on data</summary>
        public CreatureData creatureData;

        /// <summary> Initialization </summary>
        /// <param name="creatureId">Creature id</param>
        public void Init(int creatureId)
        {
            // Must run before any click: the listeners added in Awake read creatureData when
            // clicked.
            creatureData = Core.GameData.Creatures.Get(creatureId);
            nameField.text = Core.Localizator.Get(creatureData.creatureName);
            iconImage.sprite = creatureData.CreatureSprite;
        }

        /// <summary> Awake </summary>
        void Awake()
        {
            softBtn.onClick.AddListener(() =>
            {
                // The price is read at click time, so multiplier changes since the last updateData
                // apply.
                Price price = Core.Player.PlanetsSave.CurrentPlanet.GetCreatureSoftPriceWithMultiplier(creatureData.id);
                tryToBuy(price);
            });
            hardBtn.onClick.AddListener(() =>
            {
                Price price = Core.Player.PlanetsSave.CurrentPlanet.GetCreatureHardPriceWithMultiplier(creatureData.id);
                tryToBuy(price);
            });
            adsBtn.onClick.AddListener(() =>
            {
                // Kept off until the reward callback, so repeated taps cannot request several ads;
                // OnEnable also turns it back on if the panel reopens first.
                adsBtn.interactable = false;
                Core.Ads.ShowRewarded(onAdsShown, AdsPlacement.monster, creatureData.creatureName);
            });
        }

        /// <summary> Update data after any player action </summary>
        public void updateData()
        {
            // Nothing to show before Init has set the creature.
            if (creatureData == null)
            {
                return;
            }
            // update purchase number
            int purchaseNumber = Core.Player.PlanetsSave.CurrentPlanet.GetCreaturePurchasesSoft(creatureData.id) + Core.Player.PlanetsSave.CurrentPlanet.GetCreaturePurchasesHard(creatureData.id);
            purchasesNumberField.text = string.Format(Core.Localizator.Get("monster_purchases_number"), purchaseNumber);
            // update speed field
            softSpeedField.text = string.Format(Core.Localizator.Get("monster_soft_speed"), NUtils.FormatMoney(creatureData.GetSoftPerSecond()));
            // update prices
            Price softPrice = Core.Player.PlanetsSave.CurrentPlanet.GetCreatureSoftPriceWithMultiplier(creatureData.id);
            Price hardPrice = Core.Player.PlanetsSave.CurrentPlanet.GetCreatureHardPriceWithMultiplier(creatureData.id);
            softPriceField.text = NUtils.FormatMoney(softPrice.priceValue);
            hardPriceField.text = NUtils.FormatMoney(hardPrice.priceValue);
            // update color for soft money
            buttonDisabler.SetPrice(softPrice);
        }

        private void OnEnable()
        {
            adsBtn.interactable = true;
        }

        /// <summary> On new rewarded ads shown </summary>
        private void onAdsShown()
        {
            adsBtn.interactable = true;
            // Static, so all items share one per-session count; SetAdsButtonActive hides every ads
            // button once it reaches the Gameplay limit.
            adsPurchases++;
            SetAdsButtonActive(true);
            GameManager.gameController.AddCreatureRandomPosition(creatureData.id);
            Core.Audio.PlayUI(AudioManager.UISoundType.Upgrade);
        }

        /// <summary> Set button active </summary>
        public void SetAdsButtonActive(bool active)
        {
            // Even when asked to show, the button stays hidden after the per-session ads limit is
            // reached.
            adsBtn.gameObject.SetActive(active && adsPurchases < Core.GameData.Gameplay.adsCreaturePurchasesPerSession);
        }

        /// <summary> Try to buy an upgrade </summary>
        /// <param name="price">Current price</param>
        private void tryToBuy(Price price)
        {
            bool enough = Core.Player.EnoughMoney(price);
            if (enough)
            {
                // The creature is placed before money is spent, so a full field costs nothing and
                // opens the no-space panel.
                bool success = GameManager.gameController.AddCreatureRandomPosition(creatureData.id);
                if (success) {
                    Core.Audio.PlayUI(AudioManager.UISoundType.Upgrade);
                    Core.Player.SpendMoney(price, GameCategory.monster, GameScreen.monsters, creatureData.creatureName);
                    // Recorded after spending so updateData below shows the next, higher-count
                    // price.
                    Core.Player.PlanetsSave.CurrentPlanet.AddCreaturePurchase(creatureData.id, price.priceType == MoneyType.Soft);
                    updateData();
                    Core.Analytics.SendMonsterEvent(price.priceType, price.priceValue, creatureData.creatureName, Core.Player.PlanetsSave.currentPlanetId.ToString(), creatureData.creatureRank);
                } else {
                    Core.UI.noSpace.Show();
                }
            }
            else
            {
                // Only a hard-money shortfall opens a panel; a soft shortfall does nothing here.
                if (price.priceType == MoneyType.Hard)
                {
                    Core.UI.notEnoughHardMoney.Show();
                }
            }
        }
    }

}
