/*
 * VIP subscription offer. Init fills in the hard-money bonus percentage and the daily bonus, wires
 * the terms link, and hides the popup when a product with the id vip is bought. ShowAgressive
 * shows the offer at most once a day, outside the tutorial and only if VIP is not already active.
 * Each Show fills in the localized price texts, records the show time and sends an offer analytics
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIVip : UIBase
    {
        [SerializeField] private Text hardBonusField;
        [SerializeField] private Text hardDailyBonusField;
        [SerializeField] private Text buttonBottomTextField;
        [SerializeField] private Text bottomTextField;
        [SerializeField] private Button termsLinkBtn;

        private System.DateTime lastShowPopupTime
        {
            // Stored as UTC ticks in a string. A missing key reads "0", which is
            // DateTime.MinValue, so the first daily check always passes.
            get => new System.DateTime(long.Parse(PlayerPrefs.GetString("vippopup", "0")), System.DateTimeKind.Utc);
            set => PlayerPrefs.SetString("vippopup", value.Ticks.ToString());
        }

        public override void Init()
        {
            base.Init();
            Core.Store.onPurchased += onProductPurchased;

            // Turns the multiplier into a percentage; for example, a hardMoneyBonus of 1.5 gives
            // 50.
            var bonusPercent = (int)(Core.GameData.AppStore.vip.hardMoneyBonus * 100 - 100);
            hardBonusField.text = string.Format(Core.Localizator.Get("vip_hard_bonus"), bonusPercent);
            hardDailyBonusField.text = $"+{Core.GameData.AppStore.vip.hardMoneyDailyBonus}";
            
            termsLinkBtn.onClick.AddListener(() =>
            {
                Application.OpenURL("https://docs.example/terms");
            });
        }

        public void ShowAgressive()
        {
            if (Core.Store.VipActive)
                return;

            if (GameManager.tutorialState != TutorialState.NotInTutorial)
                return;// not show when tutorial is started

            // Uses the device's UTC clock, not server time, and shows again only after at least a
            // full day since the last recorded Show.
            if ((System.DateTime.UtcNow - lastShowPopupTime ).TotalDays >= 1)
            {
                Show();
            }
        }

        public override void Show()
        {
            base.Show();

            var product = Core.GameData.GetAppStoreProductById("vip");
            var price = Core.Store.GetPrice(product.PlatformStoreId);
            var priceNumber = Core.Store.GetPriceNumber(product.PlatformStoreId);

            buttonBottomTextField.text = string.Format(Core.Localizator.Get("vip_price"), 3, price);
            bottomTextField.text = string.Format(Core.Localizator.Get("vip_small_text"), price, Core.Localizator.Get("vip_google_account"));
            // Recorded on every Show, not only on showings started by ShowAgressive, so any
            // showing delays the next automatic one by a day.
            lastShowPopupTime = System.DateTime.UtcNow;

            Core.Analytics.SendOfferEvent("vip", priceNumber, "vip", 0, 0, "show");
        }

        private void onProductPurchased(AppStoreProduct product)
        {
            if (product.id == "vip")
            {
                Hide();
            }
        }
    }
}
