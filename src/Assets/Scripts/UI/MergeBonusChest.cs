/*
 * Shows merge bonus progress: after Init subscribes to player changes, each update hides the chest
 * while the merge bonus upgrade is at index 0, otherwise stretches the bar's right anchor to
 * current merges over merges needed per bonus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{		
	public class MergeBonusChest : MonoBehaviour 
	{
		[SerializeField]
		RectTransform progressImage;

		public void Init ()
		{
			Core.Player.OnChanged += onPlayerChanged;
		}

		private void onPlayerChanged()
		{
			updateUI();
		}

		public void updateUI()
		{
			UpgradeProgressData progressData = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.MergeBonus);
			if (progressData.upgradeIndex == 0)
			{
				transform.gameObject.SetActive(false);
				return;
			}
			else
			{
				transform.gameObject.SetActive(true);
			}
			UpgradeData upgradeData = Core.GameData.Upgrades.UpgradeByType(UpgradeType.MergeBonus);
			int mergesPerBonus = upgradeData.TotalValue(progressData.upgradeIndex);
			int mergesCurrent = Core.Player.PlanetsSave.CurrentPlanet.GetMergeProgress();
			// For example, 3 of 10 merges puts anchorMax.x at 0.3.
			progressImage.anchorMax = new Vector2((float)mergesCurrent / mergesPerBonus, 1f);
			progressImage.offsetMax = Vector2.zero;
		}
	}
}
