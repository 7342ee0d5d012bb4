/*
 * Time-limited starter pack offer that runs for one day from the player's recorded starter pack
 * time. Show computes the end time and, if it is still ahead of server time and the pack is not
 * owned, activates the popup, draws the countdown and sends a show analytics event. Update redraws
 * the countdown about once a second and hides the popup as soon as the pack is owned, and
 * updateTime deactivates it when the time runs out. timeLeft is set by updateTime and also
 * reported by SendAnalyticEvent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIStarterPackPopup : UIBase
    {
        [SerializeField] private Text timerField;

        private System.DateTime endDateTime;
        private float lastUpdateTime;
        private System.TimeSpan timeLeft;

        public override void Show()
        {
            base.Show();

            // base.Show has already run, so these early returns leave the popup in whatever state
            // UIBase put it in.
            if (!Core.Time.Initialized)
                return;

            if (Core.Player.Timers.starterPackTime == 0)
                return;
            
            // starterPackTime holds DateTime ticks, and zero means the offer was never started.
            var startingTime = new System.DateTime(Core.Player.Timers.starterPackTime);
            endDateTime = startingTime.AddDays(1);

            // A StarterPack value of 1 is treated as already bought.
            if (endDateTime > Core.Time.serverTime && Core.Player.StarterPack != 1)
            {
                gameObject.SetActive(true);
                updateTime();
                SendAnalyticEvent("show");
            }
        }

        public void SendAnalyticEvent(string action)
        {
            var starterPack = Core.GameData.GetAppStoreProductById("starter_pack");

            // One label per reward: hard money becomes the type name plus its amount, and no-ads
            // becomes the type name. Other reward types stay null, and string.Join writes them as
            // empty text.
            var rew = new string[starterPack.rewards.Length];

            for (int i = 0; i < rew.Length; i++)
            {
                switch (starterPack.rewards[i].type)
                {
                    case RewardType.MoneyHard:
                        rew[i] = RewardType.MoneyHard + "_" + starterPack.rewards[i].value;
                        break;
                    
                    case RewardType.NoAds:
                        rew[i] = RewardType.NoAds.ToString();
                        break;
                }
            }

            // The fourth argument is the offer length in seconds (one day), matching AddDays(1) in
            // Show. The fifth is the seconds left as of the last updateTime.
            Core.Analytics.SendOfferEvent(
                "starter_pack",
                Core.Store.GetPriceNumber(starterPack.PlatformStoreId),
                string.Join("/", rew),
                24 * 60 * 60,
                (int) timeLeft.TotalSeconds,
                action
            );
        }

        private void Update()
        {
            lastUpdateTime += Time.deltaTime;
            // Frame time is accumulated so the text is rebuilt about once a second rather than
            // every frame.
            if (lastUpdateTime > 1)
            {
                updateTime();
                lastUpdateTime = 0f;
            }

            if (Core.Player.StarterPack == 1)
            {
                Hide();
            }
        }

        private void updateTime()
        {
            timeLeft = (endDateTime - Core.Time.serverTime);
            // Whole hours can go above 23; minutes and seconds are remainders. For example, 3725
            // seconds gives 1 hour, 2 minutes and 5 seconds.
            var hours = (int) timeLeft.TotalHours;
            var minutes = (int) (timeLeft.TotalMinutes % 60);
            var seconds = (int) (timeLeft.TotalSeconds % 60);
            // Hours are left out of the text during the final hour.
            if (hours > 0)
            {
                timerField.text = $"{hours.GetNumberWithZero()}h {minutes.GetNumberWithZero()}m {seconds.GetNumberWithZero()}s";
            }
            else
            {
                timerField.text = $"{minutes.GetNumberWithZero()}m {seconds.GetNumberWithZero()}s";
            }

            // At or past the end time the popup is deactivated directly, without going through
            // Hide.
            if (timeLeft.TotalSeconds <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
