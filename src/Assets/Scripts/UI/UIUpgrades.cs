/*
 * Upgrades screen that holds a fixed set of UpgradeItem entries. Init initialises each item and
 * subscribes to player changes, and every Show asks each item to redraw its state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIUpgrades : UIBase
    {
        [SerializeField] private UpgradeItem[] items;
        private bool attentionInitialized = false;
        private Dictionary<UpgradeType, int> attentionDic;

        public bool hasAttentions = false;
        
        public override void Init()
        {
            base.Init();

            foreach (var upgradeItem in items)
                upgradeItem.Init();
            
            Core.Player.OnChanged += onChangedPlayer;
        }

        private void onChangedPlayer()
        {
            
        }

        public override void Show()
        {
            base.Show();
            // Each item redraws from the current data whenever the screen opens.
            foreach (var upgradeItem in items)
                upgradeItem.UpdateUI();
        }
    }
}
