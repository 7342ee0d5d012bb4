/*
 * Offline-income popup. Check works out how much soft money built up since the player's last
 * recorded action, caps the counted time by the MoneyBox upgrade level, and shows the popup if the
 * amount is positive. The player can take the amount as it is, or watch a rewarded ad to take
 * double; either way soft money is added and the popup hides. totalMoney is set by Check and read
 * by both take handlers, so Check must run before the buttons are used.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIMoneyBox : UIBase
    {
        [SerializeField] private Text totalRewardField;
        [SerializeField] private Button takeBtn;
        [SerializeField] private Button takeX2Btn;

        /// <summary>
        /// Reward computed by the last call to Check that got past all of its guards.
        /// </summary>
        private BigInteger totalMoney;

        public override void Init()
        {
            base.Init();
            takeBtn.onClick.AddListener(onClickTake);
            takeX2Btn.onClick.AddListener(onClickTakeX2);
        }

        private void onClickTakeX2()
        {
            if (Core.Ads.IsReady)
            {
                // Disabled before the ad starts so a second tap cannot request another ad; Check
                // re-enables it the next time the popup is shown.
                takeX2Btn.interactable = false;
                Core.Ads.ShowRewarded(onShown, AdsPlacement.money_box);
            }
        }

        private void onShown()
        {
            // Runs as the ad's completion callback and pays twice the stored total.
            Core.Player.AddMoney(MoneyType.Soft, totalMoney * 2);
            Hide();
        }

        private void onClickTake()
        {
            Core.Player.AddMoney(MoneyType.Soft, totalMoney);
            Hide();
        }

        /// <summary>
        /// Returns without showing when server time is not ready, when the MoneyBox upgrade index
        /// is zero or below, or when no last action time is recorded.
        /// </summary>
        public void Check()
        {
            Debug.Log("money box check start");
            if (!Core.Time.Initialized)
                return;
            Debug.Log("time is okay");
            var upgradeData = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.MoneyBox);
            if (upgradeData.upgradeIndex <= 0)
                return;
            Debug.Log("upgrade is okay");
            // fullTime is the upgrade's total value at its current index, and it is used below as
            // the maximum number of seconds counted.
            var fullTime = Core.GameData.Upgrades.UpgradeByType(UpgradeType.MoneyBox).TotalValue(upgradeData.upgradeIndex);

            Debug.Log("time is " + Core.Player.Timers.lastActionTime);

            if (Core.Player.Timers.lastActionTime <= 0)
                return;
            
            Debug.Log("last action time is okay");
            
            // lastActionTime is read as DateTime ticks.
            var lastDateTime = new System.DateTime(Core.Player.Timers.lastActionTime);
            var timespan = Core.Time.serverTime - lastDateTime;
            // Elapsed seconds are clamped to the range 0 to fullTime. For example, 5000 seconds
            // away with fullTime 3600 counts 3600, and a last action time ahead of server time
            // counts 0.
            long resultTime = (long) Mathf.Clamp((float) timespan.TotalSeconds, 0f, fullTime);
            var speed = GameManager.gameController.MoneySoftSpeed;
            // Income per second times counted seconds; for example, a speed of 25 over 3600
            // seconds gives 90000.
            totalMoney = speed * resultTime;

            if (totalMoney <= 0)
                return;

            totalRewardField.text = totalMoney.FormatMoney();
            takeX2Btn.interactable = true;
            Show();
        }
    }
}
