/*
 * Builds one list item per configured epoch by cloning a template and keeps the items in step with
 * player and selection events. Init must run before the other public methods, since it creates the
 * items list and subscribes the handlers. Clicking an item selects that epoch in the game view
 * and, for the epoch set by SetNewEpochId, also opens the new-epoch panel. Player changes refresh
 * visibility, space alerts and arrows, while epoch selection refreshes arrows only.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{		
	public class EpochsList : MonoBehaviour 
	{
		[SerializeField]
		private EpochListItem templateItem;

		private List<EpochListItem> items;

		private int newEpochId = 0;

		public void SetNewEpochId(int epochId)
		{
			newEpochId = epochId;
		}

		public void OpenEpoch(int epochId)
		{
			foreach (EpochListItem item in items)
			{
				if (item.epoch.id == epochId)
				{
					item.btn.onClick.Invoke();
				}
			}
		}

		public void Init()
		{
			items = new List<EpochListItem>();
			foreach (EpochData epoch in Core.GameData.Epochs.epochs)
			{
				EpochListItem item = Instantiate(templateItem);
				item.transform.SetParent(templateItem.transform.parent);
				item.transform.localScale = Vector3.one;
				// Each clone goes to the top of its parent, so later epochs appear above earlier
				// ones.
				item.transform.SetAsFirstSibling();
				item.epoch = epoch;
				item.epochIconImage.sprite = epoch.EpochIcon;
				int epochId = epoch.id;
				item.btn.onClick.AddListener(()=> 
				{					
					GameManager.gameView.SelectEpoch(epochId);
					if (epochId == newEpochId)
					{
						Core.UI.newEpoch.Show(epochId);
						// Resetting to 0 makes the new-epoch panel open only on the first click of
						// that epoch.
						newEpochId = 0;
					}
				});
				items.Add(item);
			}
			templateItem.gameObject.SetActive(false);
			Core.Player.OnChanged += onPlayerChanged;
			GameManager.onEpochSelected += onEpochSelected;
		}

		private void onEpochSelected()
		{
			updateEpochArrow();
		}

		private void onPlayerChanged()
		{
			UpdateEpochAvailable();
			updateEpochArrow();
		}

		public void UpdateEpochAvailable()
		{
			foreach (EpochListItem item in items)
			{
				item.gameObject.SetActive(Core.Player.PlanetsSave.CurrentPlanet.epochs.Contains(item.epoch.id));

				if (GameManager.gameController != null && GameManager.gameController.epochById != null)
				{
					// The alert shows when that epoch's controller reports no space left to spawn.
					bool alert = !GameManager.gameController.epochById[item.epoch.id].EnoughSpaceForSpawn;
					item.alertImage.gameObject.SetActive(alert);
				}
				else
				{
					item.alertImage.gameObject.SetActive(false);
				}
			}
		}

		private void updateEpochArrow()
		{
			if (GameManager.gameView == null)
			{
				// no new game view for tests
				return;
			}
			foreach (EpochListItem item in items)
			{
				item.arrowImage.gameObject.SetActive(GameManager.gameView.selectedEpochId == item.epoch.id);
				item.btn.interactable = GameManager.gameView.selectedEpochId == item.epoch.id ? false : true;
			}
		}
	}
}
