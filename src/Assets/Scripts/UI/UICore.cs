/*
 * Owns the UI root. Init keeps it alive across scene loads, fills each panel field by searching
 * its children, including inactive ones, and initializes every UIBase beneath it. SetState records
 * the current UIState, switches the state-driven panels through updateUI and then notifies
 * onStateChanged subscribers. Only the loader, game, money buttons, bank, settings and map panels
 * follow the state; state changes leave the other panels as they are. Init must run before
 * SetState, since updateUI dereferences the fields Init fills.
 */
using UnityEngine;

namespace Clicker
{
    public class UICore : MonoBehaviour
    {
        public UILoader loader;
        public UIGame game;
        public UIBank bank;
        public UISettings settings;
        
        public UIMoneyButtons moneyButtons;
        public UIRewardPopup rewardPopup;

        public UIMoneyBox moneyBox;
        
        public UICreatures creatures;
        public UIUpgrades upgrades;
        public UIMap map;
        public UICollection collection;
        public UINextEpochChoose nextEpochSelection;
        public UINotEnoughMoney notEnoughHardMoney;
        public UIStarterPackPopup starterPackPopup;
        public UINewCreature newCreature;
        
        public UIMissionEmpty missionEmpty;
        public UIMissionActive missionActive;
        public UIMissionRewards missionRewards;
        public UIMissionsList missionsList;
        public UINewEpoch newEpoch;
        public HardMoneyBonus hardMoneyBonus;
        public TutorialPanel tutorial;
        public UINoSpace noSpace;

        public UIRateUs rateus;
        
        public UIVip vip;
        
        public UIVipDailyReward vipDailyReward;
        
        public System.Collections.Generic.List<UIBase> allUI;

        public event OnUIStateChanged onStateChanged;

        public UIState state { get; private set; }

        public void Init()
        {
            DontDestroyOnLoad(gameObject);

            // Each lookup overwrites whatever the inspector assigned. The true argument includes
            // inactive children, and a panel type with no match leaves its field null.
            loader = GetComponentInChildren<UILoader>(true);
            game = GetComponentInChildren<UIGame>(true);
            bank = GetComponentInChildren<UIBank>(true);
            settings = GetComponentInChildren<UISettings>(true);

            moneyButtons = GetComponentInChildren<UIMoneyButtons>(true);
            rewardPopup = GetComponentInChildren<UIRewardPopup>(true);

            creatures = GetComponentInChildren<UICreatures>(true);
            upgrades = GetComponentInChildren<UIUpgrades>(true);
            map = GetComponentInChildren<UIMap>(true);
            collection = GetComponentInChildren<UICollection>(true);
            nextEpochSelection = GetComponentInChildren<UINextEpochChoose>(true);
            moneyBox = GetComponentInChildren<UIMoneyBox>(true);
            notEnoughHardMoney = GetComponentInChildren<UINotEnoughMoney>(true);
            starterPackPopup = GetComponentInChildren<UIStarterPackPopup>(true);
            newCreature = GetComponentInChildren<UINewCreature>(true);

            missionEmpty = GetComponentInChildren<UIMissionEmpty>(true);
            missionActive = GetComponentInChildren<UIMissionActive>(true);
            missionRewards = GetComponentInChildren<UIMissionRewards>(true);
            missionsList = GetComponentInChildren<UIMissionsList>(true);
            newEpoch = GetComponentInChildren<UINewEpoch>(true);

            hardMoneyBonus = GetComponentInChildren<HardMoneyBonus>(true);
            tutorial = GetComponentInChildren<TutorialPanel>(true);
            noSpace = GetComponentInChildren<UINoSpace>(true);
            rateus = GetComponentInChildren<UIRateUs>(true);
            vip = GetComponentInChildren<UIVip>(true);
            vipDailyReward = GetComponentInChildren<UIVipDailyReward>(true);

            // Every UIBase component beneath this object, active or not, gets Init called once
            // here.
            allUI = new System.Collections.Generic.List<UIBase>(GetComponentsInChildren<UIBase>(true));
            foreach (UIBase uiBase in allUI)
            {
                uiBase.Init();
            }
        }

        public void PreLobbyInit()
        {
            
        }

        /// <summary>
        /// Panels are updated before listeners are notified, so handlers already see the new state
        /// applied.
        /// </summary>
        public void SetState(UIState state)
        {
            this.state = state;

            updateUI();

            if (onStateChanged != null)
            {
                onStateChanged(state);
            }
        }

        /// <summary>
        /// BankSoft counts as a shop state, so the game, money buttons and bank are shown while the
        /// loader, settings and map are hidden. In the Map state, only the map and the money
        /// buttons are shown among these panels.
        /// </summary>
        public void updateUI()
        {
            loader.SetActive(state == UIState.Loading);
            bool activeForShop = state == UIState.BankHard || state == UIState.BankSoft || state == UIState.Boosters;
            game.SetActive(state == UIState.Game || activeForShop);

            moneyButtons.SetActive(state == UIState.Game || activeForShop || state == UIState.Map);

            bank.SetActive(activeForShop);

            settings.SetActive(state == UIState.Settings);
            
            map.SetActive(state == UIState.Map);
        }
    }
}
