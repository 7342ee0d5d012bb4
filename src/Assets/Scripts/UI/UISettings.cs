/*
 * Settings popup with toggles for sound and music. Each toggle is drawn as an off button and an on
 * button, and only one of the two is visible at a time. Clicking a button flips the stored setting
 * and redraws the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UISettings : UIBase
    {
        [SerializeField] private Button soundOff;
        [SerializeField] private Button soundOn;
        [SerializeField] private Button musicOff;
        [SerializeField] private Button musicOn;

        public override void Init()
        {
            base.Init();
            // The off button is the one visible while the setting is false, so clicking it turns
            // the setting on; the on button does the reverse.
            soundOff.onClick.AddListener(() =>
            {
                Core.LocalSettings.Sound = true;
                updateUI();
            });

            soundOn.onClick.AddListener(() =>
            {
                Core.LocalSettings.Sound = false;
                updateUI();
            });
            
            musicOff.onClick.AddListener(() =>
            {
                Core.LocalSettings.Music = true;
                updateUI();
            });

            musicOn.onClick.AddListener(() =>
            {
                Core.LocalSettings.Music = false;
                updateUI();
            });

            // Drawn once in Init so the buttons match the stored settings before the first click.
            updateUI();
        }

        private void updateUI()
        {
            musicOff.gameObject.SetActive(!Core.LocalSettings.Music);
            musicOn.gameObject.SetActive(Core.LocalSettings.Music);
            
            soundOff.gameObject.SetActive(!Core.LocalSettings.Sound);
            soundOn.gameObject.SetActive(Core.LocalSettings.Sound);
        }
    }
}
