/*
 * Rating popup with star buttons and an OK button. Picking star i lights stars 0 to i and dims the
 * rest; OK on the fifth star opens the store page and records a good rating. Trigger shows the
 * popup after one second, but only while it has been shown fewer than two times and no good rating
 * is stored. Both values live in PlayerPrefs, so they persist across sessions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIRateUs : UIBase
    {
        [SerializeField] private Image[] stars;
        [SerializeField] private Button[] starsBtn;
        [SerializeField] private Button okBtn;
        [SerializeField] private Sprite enabledStarSprite;

        private int selectedRating;
        
        public override void Init()
        {
            base.Init();
            for (int i = 0; i < starsBtn.Length; i++)
            {
                // Copied so each lambda keeps its own index instead of sharing the loop variable.
                var btni = i;
                starsBtn[i].onClick.AddListener(() =>
                {
                    for (int j = 0; j < stars.Length; j++)
                    {
                        stars[j].overrideSprite = (j <= btni) ? enabledStarSprite : null;
                        stars[j].color = (j <= btni) ? Color.white : new Color(1, 1, 1, 0.3f);
                    }

                    // Zero-based, so the fifth star is 4.
                    selectedRating = btni;
                });
            }

            okBtn.onClick.AddListener(() =>
            {
                // Only index 4 leads to the store. Any other rating, including the initial 0 when
                // no star was clicked, just closes the popup.
                if (selectedRating == 4)
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
                    ratedGood = true;
                }

                Hide();
            });
        }

        public override void Show()
        {
            base.Show();
            // Incremented on every Show, including showings that Trigger did not start.
            showNumber++;
        }

        public void Trigger()
        {
            if (showNumber < 2 && !ratedGood)
            {
                Core.WaitBefore(1f, Show);
            }
        }
        
        private int showNumber
        {
            // PlayerPrefs.GetInt returns 0 when the key is absent, so a fresh install starts at
            // zero.
            get => PlayerPrefs.GetInt("rateus");
            set => PlayerPrefs.SetInt("rateus", value);
        }

        private bool ratedGood
        {
            // Only the key's presence matters: the setter ignores the assigned value, so any
            // assignment marks the rating as good.
            get => PlayerPrefs.HasKey("rateusgood");
            set => PlayerPrefs.SetInt("rateusgood", 1);
        }
    }
}
