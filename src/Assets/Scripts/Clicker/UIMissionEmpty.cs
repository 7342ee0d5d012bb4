/*
 * Window shown when no mission is active; its button closes it and opens the missions list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
	public class UIMissionEmpty : UIBase
	{
		[SerializeField] Button chooseBtn;

		public override void Init()
		{
			base.Init();

			chooseBtn.onClick.AddListener(() =>
			{
				Hide();
				Core.UI.missionsList.Show();
			});
		}
	}
}
