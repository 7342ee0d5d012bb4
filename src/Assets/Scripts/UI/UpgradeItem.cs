/*
 * One row of the upgrades panel, for a single upgrade type. UpdateUI hides the row until the
 * current planet's collection holds the unlocking creature, then shows the level and the next
 * step's price. onClickBuy spends that price and advances the planet's upgrade. Init must run
 * before clicks do anything, since it attaches the listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UpgradeItem : MonoBehaviour
    {
        [SerializeField] private UpgradeType upgradeType;
        [SerializeField] private Button buyBtn;
        [SerializeField] private Text levelField;
        [SerializeField] private Text priceField;
        [SerializeField] private PurchaseButtonDisabler buttonDisabler;

        public void Init()
        {
            buyBtn.onClick.AddListener(onClickBuy);
        }

        public void UpdateUI()
        {
            var planet = Core.Player.PlanetsSave.CurrentPlanet;
            var data = Core.GameData.Upgrades.UpgradeByType(upgradeType);
            bool unlocked = planet.collection.Contains(data.unlockCreatureId);
            gameObject.SetActive(unlocked);
            if (!unlocked)
                return;

            // upgradeIndex is the step already bought, and steps[upgradeIndex + 1] is the next
            // one. With 5 steps, index 3 shows step 4's price, and index 4 hides the buy button as
            // the last level.
            int upgradeIndex = planet.GetUpgradeProgress(upgradeType).upgradeIndex;
            levelField.text = StringsCache.GetNumber(upgradeIndex);

            bool hasNext = upgradeIndex + 1 < data.steps.Length;
            buyBtn.gameObject.SetActive(hasNext);
            if (!hasNext)
                return;

            Price price = data.steps[upgradeIndex + 1].GetPrice();
            priceField.text = NUtils.FormatMoney(price.priceValue);
            buttonDisabler.SetPrice(price);
        }

        private void onClickBuy()
        {
            var data = Core.GameData.Upgrades.UpgradeByType(upgradeType);
            int upgradeIndex = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(upgradeType).upgradeIndex;
            // The bounds and the price are read again at click time rather than taken from the
            // last UpdateUI.
            if (upgradeIndex + 1 >= data.steps.Length)
                return;

            Price price = data.steps[upgradeIndex + 1].GetPrice();
            // If SpendMoney returns false, nothing is upgraded and no sound plays.
            if (Core.Player.SpendMoney(price, GameCategory.upgrade, GameScreen.upgrades, upgradeType.ToString()))
            {
                Core.Player.PlanetsSave.CurrentPlanet.Upgrade(upgradeType);
                Core.Audio.PlayUI(AudioManager.UISoundType.Upgrade);
                // Refreshes the row so the new level and the following step's price show.
                UpdateUI();
            }
        }
    }
}
