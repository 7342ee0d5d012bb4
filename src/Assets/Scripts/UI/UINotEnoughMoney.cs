/*
 * Popup shown when the player lacks hard currency. It offers a rewarded ad for a configured
 * hard-money bonus, and the reward amount is written into the label once, in Init.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UINotEnoughMoney : UIBase
    {
        [SerializeField] private Button adsBtn;
        [SerializeField] private Text adsRewardField;

        public override void Init()
        {
            base.Init();
            adsBtn.onClick.AddListener(onClickAds);
            adsRewardField.text = $"+{Core.GameData.AppStore.hardAdsBonusReward.value}";
        }

        public override void Show()
        {
            base.Show();
            adsBtn.interactable = true;
        }

        private void onClickAds()
        {
            if (Core.Ads.IsReady)
            {
                // Disabled while the ad runs so it cannot be requested twice; it is enabled again
                // on success or on the next Show.
                adsBtn.interactable = false;
                Core.Ads.ShowRewarded(onShown, AdsPlacement.crytstal_not_enough);
            }
        }

        private void onShown()
        {
            adsBtn.interactable = true;
            // The bonus is granted through the configured reward's own Take method.
            Core.GameData.AppStore.hardAdsBonusReward.Take();
        }
    }
}
