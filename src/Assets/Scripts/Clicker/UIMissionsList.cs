/*
 * Mission selection window: Init sets up every list item once, and each Show picks the tutorial or
 * normal title and refreshes every item.
 */
using UnityEngine;

namespace Clicker
{
	public class UIMissionsList : UIBase
	{
		[SerializeField] MissionListItem[] items;

		[SerializeField] GameObject simpleTitle;
		[SerializeField] GameObject tutorialTitle;

		public override void Init()
		{
			base.Init();

			foreach (var item in items)
			{
				item.Init();
			}
		}

		public override void Show()
		{
			base.Show();

			simpleTitle.SetActive(!Core.Player.Missions.IsTutorial());
			tutorialTitle.SetActive(Core.Player.Missions.IsTutorial());

			foreach (var item in items)
			{
				item.UpdateUI();
			}
		}
	}
}
