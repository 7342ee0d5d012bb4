/*
 * Shows the starter-pack button with a countdown lasting one day from the stored start time. The
 * button is hidden when server time is not ready, no start time is stored, StarterPack equals 1,
 * or the day has passed. Update recomputes this every frame, Init does so once on demand, and
 * Awake wires the click to show the starter-pack popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class StarterPackButton : MonoBehaviour
    {
        [SerializeField] private Button btn;
        [SerializeField] private Text timerField;

        private void Awake()
        {
            btn.onClick.AddListener(() => Core.UI.starterPackPopup.Show());
        }

        public void Init()
        {
            updateUI();
        }

        private void Update()
        {
            updateUI();
        }

        private void updateUI()
        {
            if (Core.Player == null || Core.Time == null)
                return;

            bool running = Core.Time.Initialized
                && Core.Player.Timers.starterPackTime != 0
                && Core.Player.StarterPack != 1;
            System.TimeSpan timeLeft = System.TimeSpan.Zero;
            if (running)
            {
                // starterPackTime holds DateTime ticks. A start at 10:00 ends at 10:00 the next
                // day, so at 08:57:30 that day the field reads 01h 02m 30s.
                var endDateTime = new System.DateTime(Core.Player.Timers.starterPackTime).AddDays(1);
                timeLeft = endDateTime - Core.Time.serverTime;
                running = timeLeft.Ticks > 0;
            }

            btn.gameObject.SetActive(running);
            if (!running)
                return;

            // TotalHours, truncated, keeps counting past 24, where Hours would wrap to 0.
            var hours = (int) timeLeft.TotalHours;
            var minutes = (int) (timeLeft.TotalMinutes % 60);
            var seconds = (int) (timeLeft.TotalSeconds % 60);
            timerField.text = $"{hours.GetNumberWithZero()}h {minutes.GetNumberWithZero()}m {seconds.GetNumberWithZero()}s";
        }
    }
}
