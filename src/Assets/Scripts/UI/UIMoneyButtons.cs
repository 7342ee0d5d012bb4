/*
 * Top bar showing the soft and hard balances, the soft income speed and an income booster
 * countdown, with buttons into the soft bank, the hard bank and the collection screen. Init wires
 * the buttons and subscribes to player changes, merge bonuses and soft speed updates, and Show
 * refreshes everything at once. onPlayerDataChanged also looks up the booster timer, which Update
 * uses every frame to draw minutes and seconds or to hide the booster badge. A merge bonus plays a
 * flying hard-money effect and credits one hard coin a second later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIMoneyButtons : UIBase
    {
        [SerializeField] private Button softBtn;
        [SerializeField] private Button hardBtn;
        [SerializeField] private Button collectionBtn;

        [SerializeField] private Text softBalanceField;
        [SerializeField] private Text hardBalanceField;
        [SerializeField] private Text softSpeedField;

        [SerializeField] private GameObject incomeBonusObject;
        [SerializeField] private Text incomeBonusTimerField;
        [SerializeField] private MergeBonusChest mergeBonusChest;

        [SerializeField] private GameObject progressContainer;

        [SerializeField]
        private Transform hardMoneyFromBonus;

        /// <summary>
        /// Public so other popups can fly hard money toward this position; UINewCreature uses it as
        /// its target.
        /// </summary>
        [SerializeField] public Transform hardMoneyObject;

        /// <summary>
        /// Cached by onPlayerDataChanged; it is null when the player has no booster timer.
        /// </summary>
        private PlayerTimer incomeBonusTimer;

        public override void Init()
        {
            base.Init();
            
            softBtn.onClick.AddListener(onClickSoft);
            hardBtn.onClick.AddListener(onClickHard);
            collectionBtn.onClick.AddListener(onClickCollection);
            
            Core.Player.OnMergeBonus += onMergeBonus;
            Core.Player.OnChanged += onPlayerDataChanged;
            GameManager.gameController.onMoneySoftSpeedUpdated += onMoneySoftSpeedUpdated;
            
            mergeBonusChest.Init();
        }

        private void onMergeBonus()
        {
            Core.UI.hardMoneyBonus.Show(hardMoneyFromBonus.position, hardMoneyObject.position);
            
            // The one-second delay lets the flying coin effect play before the balance changes.
            Core.WaitBefore(1f, () =>
            {
                Core.Player.AddMoney(MoneyType.Hard, 1);
            });
        }

        public override void Show()
        {
            base.Show();
            
            onPlayerDataChanged();
            // Called directly because the events fire only on changes, and this panel may have
            // been hidden when they fired.
            onMoneySoftSpeedUpdated();
            
            mergeBonusChest.updateUI();
        }

        private void onMoneySoftSpeedUpdated()
        {
            var speed = GameManager.gameController.MoneySoftSpeed;
            softSpeedField.text = speed.FormatMoney();
        }

        private void onPlayerDataChanged()
        {
            softBalanceField.text = Core.Player.MoneySoft.FormatMoney();
            hardBalanceField.text = Core.Player.MoneyHard.FormatMoney();

            incomeBonusTimer = Core.Player.Timers.GetTimerById(Core.Player.Timers.incomeBoosterTimerId);
            // The badge shows only while a booster timer exists and has not finished.
            incomeBonusObject.SetActive(incomeBonusTimer != null && !incomeBonusTimer.IsFinished);
        }

        private void Update()
        {
            if (incomeBonusTimer != null && !incomeBonusTimer.IsFinished)
            {
                var sec = incomeBonusTimer.SecondsLeft;
                // Splits the remaining seconds into minutes and seconds; for example, 125 gives 2
                // minutes and 5 seconds, each padded by GetNumberWithZero.
                incomeBonusTimerField.text = $"{StringsCache.GetNumberWithZero(sec / 60)}m {StringsCache.GetNumberWithZero(sec % 60)}s";
            }
            else
            {
                // Once the timer is finished or missing, the badge is hidden here without waiting
                // for another player change.
                incomeBonusObject.SetActive(false);
            }
        }

        private void onClickCollection()
        {
            Core.UI.collection.Show();
        }

        private void onClickHard()
        {
            Core.UI.SetState(UIState.BankHard);
        }

        private void onClickSoft()
        {
            Core.UI.SetState(UIState.BankSoft);
        }
    }
}
