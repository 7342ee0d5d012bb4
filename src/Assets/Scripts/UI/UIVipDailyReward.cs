/*
 * Grants VIP holders their daily hard-money bonus and announces it. Check runs 0.2 seconds after a
 * vip purchase and whenever the app returns from pause. It exits unless VIP is active, server time
 * is ready, and the player exists and is initialized. If today's bonus has not been taken yet, it
 * credits the hard money, marks the bonus as taken, hides the bank screen and shows this popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIVipDailyReward : UIBase
    {
        [SerializeField] private Text rewardValueField;

        public override void Init()
        {
            base.Init();
            rewardValueField.text = $"+{Core.GameData.AppStore.vip.hardMoneyDailyBonus}";
            Core.Store.onPurchased += onSomethingPurchased;
        }

        private void onSomethingPurchased(AppStoreProduct product)
        {
            if (product.id == "vip")
            {
                Core.WaitBefore(0.2f, () =>
                {
                    Check();
                });
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // Only resuming the app, where pause is false, triggers a check.
            if (!pause)
            {
                Check();
            }
        }

        public void Check()
        {
            if (!Core.Store.VipActive)
                return;

            if (!Core.Time.Initialized)
                return;

            if (Core.Player == null)
                return;

            if (!Core.Player.Initialized)
                return;

            if (!Core.Player.Timers.IsVipTakenToday())
            {
                Core.Player.AddMoney(MoneyType.Hard, Core.GameData.AppStore.vip.hardMoneyDailyBonus);
                // Marked as taken right after paying, so a repeated Check on the same day finds it
                // taken and pays nothing.
                Core.Player.Timers.OnVipTaken();
                Core.UI.bank.Hide();
                Show();
            }
        }
    }
}
