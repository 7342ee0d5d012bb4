/*
 * Popup that makes the player pick one of two epochs and reports the choice through a callback.
 * Show resets the selection, fills in the names and first-creature icons of both epochs, and
 * disables OK. Clicking either option marks it and enables OK, and OK passes the zero-based choice
 * to the callback and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary>
    /// Receives 0 for the first epoch and 1 for the second.
    /// </summary>
    public delegate void EpochSelection(int index);
    
    public class UINextEpochChoose : UIBase
    {
        [SerializeField] private Button firstBtn;
        [SerializeField] private Button secondBtn;
        [SerializeField] private Image firstChosen;
        [SerializeField] private Image secondChosen;
        [SerializeField] private Image firstIcon;
        [SerializeField] private Image secondIcon;
        [SerializeField] private Text epoch1Field;
        [SerializeField] private Text epoch2Field;
        [SerializeField] private Button okBtn;

        /// <summary>
        /// 0 means nothing has been chosen yet; 1 and 2 are the first and second options.
        /// </summary>
        private int selection = 0;
        /// <summary>
        /// Replaced, not added to, on each Show, so only the latest caller is notified.
        /// </summary>
        private event EpochSelection onEpochSelected;
        
        protected override void Awake()
        {
            base.Awake();
            firstBtn.onClick.AddListener(onClickFirst);
            secondBtn.onClick.AddListener(onClickSecond);
            okBtn.onClick.AddListener(onClickOk);
        }

        private void onClickOk()
        {
            // OK does nothing until an option has been picked.
            if (selection == 0)
                return;
            
            // Converts the one-based selection to the zero-based index the callback expects; for
            // example, selection 2 passes 1.
            onEpochSelected(selection - 1);
            Hide();
        }

        private void onClickSecond()
        {
            selection = 2;
            firstChosen.gameObject.SetActive(false);
            secondChosen.gameObject.SetActive(true);
            okBtn.interactable = true;
        }

        private void onClickFirst()
        {
            selection = 1;
            firstChosen.gameObject.SetActive(true);
            secondChosen.gameObject.SetActive(false);
            okBtn.interactable = true;
        }

        public void Show(EpochSelection callback, EpochData e1, EpochData e2)
        {
            selection = 0;
            onEpochSelected = callback;
            epoch1Field.text = Core.Localizator.Get(e1.epochName);
            epoch2Field.text = Core.Localizator.Get(e2.epochName);
            firstChosen.gameObject.SetActive(false);
            secondChosen.gameObject.SetActive(false);
            firstIcon.sprite = Core.GameData.Creatures.Get(e1.creatures[0]).CreatureSprite;
            secondIcon.sprite = Core.GameData.Creatures.Get(e2.creatures[0]).CreatureSprite;
            okBtn.interactable = false;

            Show();
        }
    }
}
