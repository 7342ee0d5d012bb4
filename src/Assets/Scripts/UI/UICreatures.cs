/*
 * Creature shop panel: Init clones one CreaturesBankItem per configured creature under the
 * template's parent, indexes the clones by id and then hides the template. Show refreshes which
 * items are visible, then each item's prices and counts. UpdateButtons first hides every item and
 * its ad button, shows only the creatures the current planet offers for purchase, then enables the
 * ad button on the last visible item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary> UI creatures panel</summary>
    public class UICreatures : UIBase {
        /// <summary> Item template - don't disable it in editor</summary>
        [SerializeField]
        private CreaturesBankItem itemTemplate;

        /// <summary> Items </summary>
        private List<CreaturesBankItem> items;
        /// <summary> Items by creature id</summary>
        private Dictionary<int, CreaturesBankItem> itemsByCreature;
        
		/// <summary> Init </summary>
		public override void Init()
        {
            base.Init();
            items = new List<CreaturesBankItem>();
            itemsByCreature = new Dictionary<int, CreaturesBankItem>();
            foreach(CreatureData data in Core.GameData.Creatures.creatures)
            {                
                CreaturesBankItem item = Instantiate(itemTemplate);
                item.transform.SetParent(itemTemplate.transform.parent);
                item.transform.localScale = Vector3.one;
                item.Init(data.id);
                items.Add(item);
                // Dictionary.Add throws on a duplicate key, so configured creature ids must be
                // unique.
                itemsByCreature.Add(data.id, item);
            }
            itemTemplate.gameObject.SetActive(false);            
        }

        /// <summary> Show </summary>
        public override void Show()
        {
            base.Show();
            UpdateButtons();
            foreach (CreaturesBankItem item in items)
            {
                item.updateData();
            }
        }

        /// <summary> Update availble button after any action of the player </summary>
        public void UpdateButtons()
        {
            foreach (CreaturesBankItem item in items)
            {
                // Resetting every ad button first ensures that at most one item keeps its ad
                // button on.
                item.gameObject.SetActive(false);
                item.SetAdsButtonActive(false);
            }
            List<int> creaturesToShow = Core.Player.PlanetsSave.CurrentPlanet.GetAvailableForPurchaseCreatures();

            foreach (CreaturesBankItem item in items)
            {
                int id = item.creatureData.id;
                bool isAvailable = creaturesToShow.Contains(id);
                item.gameObject.SetActive(isAvailable);
            }

            // only last button is with ads
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].gameObject.activeInHierarchy)
                {
                    // SetAdsButtonActive(true) still keeps the button hidden once the per-session
                    // ad purchase limit is reached.
                    items[i].SetAdsButtonActive(true);
                    break;
                }
            }
        }
    }
}
