/*
 * Bank panel that sells boosters for money, grants hard money for a rewarded ad and links to the
 * VIP panel. Init wires every button once, fills booster durations and prices from app store data,
 * and subscribes to store purchases so that buying the vip product hides the VIP offer. Show
 * re-enables the ad button and refreshes the no-ads and VIP objects. A booster click spends its
 * price and adds its duration to the booster timer only when the spend succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Clicker
{
    /// <summary> UI bank panel </summary>
    public class UIBank : UIBase {
        /// <summary> Close button </summary>
        [SerializeField]
        private Button btnClose;

        /// <summary> Text field to show hard ads reward </summary>
        [SerializeField]
        private Text hardAdsNumberField;
        /// <summary> Take hard money by ads </summary>
        [SerializeField]
        private Button hardAdsBtn;

        /// <summary> Income booster </summary>
        [SerializeField]
        private BoosterItemUI incomeBoosterBtn;
        /// <summary> Time booster </summary>
        [SerializeField]
        private BoosterItemUI bubbleBoosterBtn;
        /// <summary> Discount booster </summary>
        [SerializeField]
        private BoosterItemUI discountBoosterBtn;

        /// <summary>
        /// Set active on each Show while Core.Player.NoAds is 0.
        /// </summary>
        [SerializeField]
        private GameObject noAdsObject;

        /// <summary>
        /// Hidden after a vip purchase or when VIP is already active at Show; nothing in this class
        /// sets it active again.
        /// </summary>
        [SerializeField]
        private GameObject vipObject;
        /// <summary> VIP button </summary>
        [SerializeField]
        private Button vipBtn;

		/// <summary> Init </summary>
		public override void Init()
        {
            base.Init();
            btnClose.onClick.AddListener(onClickClose);
            hardAdsNumberField.text = NUtils.FormatMoney(Core.GameData.AppStore.hardAdsBonusReward.value);
            hardAdsBtn.onClick.AddListener(()=> {
                // If no ad is ready the click does nothing; otherwise the button stays disabled
                // until onShownHardAds re-enables it, so repeated clicks cannot request several
                // ads.
                if (Core.Ads.IsReady)
                {
                    hardAdsBtn.interactable = false;
                    Core.Ads.ShowRewarded(onShownHardAds, AdsPlacement.crystal_bank, "");
                }
            });

            incomeBoosterBtn.btn.onClick.AddListener(() => { onClickBooster(BoosterType.Income); });
            bubbleBoosterBtn.btn.onClick.AddListener(() => { onClickBooster(BoosterType.BubbleTime); });
            discountBoosterBtn.btn.onClick.AddListener(() => { onClickBooster(BoosterType.CreaturesDiscount); });

            // Durations are stored in seconds and shown in whole hours by integer division, so
            // 5400 seconds shows as 1h.
            incomeBoosterBtn.durationField.text = string.Format("{0}h", Core.GameData.AppStore.GetBooster(BoosterType.Income).durationSeconds / 60 / 60);
            bubbleBoosterBtn.durationField.text = string.Format("{0}h", Core.GameData.AppStore.GetBooster(BoosterType.BubbleTime).durationSeconds / 60 / 60);
            discountBoosterBtn.durationField.text = string.Format("{0}h", Core.GameData.AppStore.GetBooster(BoosterType.CreaturesDiscount).durationSeconds / 60 / 60);

            incomeBoosterBtn.priceField.text = Core.GameData.AppStore.GetBooster(BoosterType.Income).price.priceValue.ToString();
            bubbleBoosterBtn.priceField.text = Core.GameData.AppStore.GetBooster(BoosterType.BubbleTime).price.priceValue.ToString();
            discountBoosterBtn.priceField.text = Core.GameData.AppStore.GetBooster(BoosterType.CreaturesDiscount).price.priceValue.ToString();

            vipBtn.onClick.AddListener(() => { Core.UI.vip.Show(); });

            Core.Store.onPurchased += onProductPurchased;
        }

        /// <summary> When purchased .. </summary>
        private void onProductPurchased(AppStoreProduct product)
        {
            // Only the product with id vip hides the VIP offer; other purchases are ignored here.
            if (product.id == "vip")
            {
                vipObject.SetActive(false);
            }
        }

        /// <summary> Buy a booster </summary>
        private void onClickBooster(BoosterType type)
        {
            BoosterData boosterData = Core.GameData.AppStore.GetBooster(type);
            // hard currency
            if (Core.Player.SpendMoney(boosterData.price, GameCategory.booster, GameScreen.boosters, boosterData.boosterType.ToString()))
            {
                // The result of SpendMoney decides the branch: on success the purchase is reported
                // and the booster's duration goes to AddBoosterTime.
                Core.Analytics.SendBoosterEvent(type);
                Core.Boosters.AddBoosterTime(type, boosterData.durationSeconds);
            }
            else
            {
                // Any failed spend opens the not-enough-hard-money panel.
                Core.UI.notEnoughHardMoney.Show();
            }
        }

        /// <summary> Show </summary>
        public override void Show()
        {
            base.Show();
            // Re-enabled on each Show so that the panel does not reopen with the button still
            // disabled from an earlier ad request.
            hardAdsBtn.interactable = true;
            noAdsObject.SetActive(Core.Player.NoAds == 0);
            if (Core.Store.VipActive)
            {
                vipObject.SetActive(false);
            }
        }

        /// <summary> On rewarded ads shown - take money and restart button </summary>
        private void onShownHardAds()
        {
            // Grants the configured ad reward, then frees the button for another ad.
            Core.GameData.AppStore.hardAdsBonusReward.Take(false);
            hardAdsBtn.interactable = true;
        }

        /// <summary>  Cliocked at close button</summary>
        private void onClickClose()
        {
            // Closing switches the whole UI back to the game state rather than only hiding this
            // panel.
            Core.UI.SetState(UIState.Game);
        }
	}

    /// <summary> Booster item </summary>
    [Serializable]
    public class BoosterItemUI
    {
        /// <summary> Button </summary>
        public Button btn;
        /// <summary> Price field </summary>
        public Text priceField;
        /// <summary> Duration field </summary>
        public Text durationField;
    }
}
