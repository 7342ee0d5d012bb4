/*
 * Shows one mission entry and starts that mission on click. Init wires the start button, which
 * creates the mission, hides the mission list and shows the active-mission panel. UpdateUI shows
 * only mission 1 during the tutorial and only the other missions otherwise, then fills the name,
 * icon, duration and reward slots from the mission data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{		
	public class MissionListItem : MonoBehaviour 
	{
		// mission id
		[SerializeField]
		private int missionId;
        /// <summary> Button to start new mission</summary>
        [SerializeField]
        private Button startBtn;
		/// <summary> Time text field </summary>
		[SerializeField]
		private Text timeField;
		/// <summary> Array of map reward objects</summary>
		[SerializeField]
		private GameObject[] rewardObjects;		
		/// <summary> Soft reward text field</summary>
		[SerializeField]
		private Text softRewardField;
		/// <summary> Hard reward text field</summary>
		[SerializeField]
		private Text hardRewardField;
		/// <summary> Name text field</summary>
		[SerializeField]
		private Text nameField;
		/// <summary> Mission icon image</summary>
		[SerializeField]
		private Image iconImage;

		/// <summary> Initialization</summary>
		public void Init()
		{
            startBtn.onClick.AddListener(() =>
            {
                Core.Player.Missions.CreateMission(missionId);
                Core.UI.missionsList.Hide();
                Core.UI.missionActive.Show();
            });
		}

        /// <summary> Update UI after any player action </summary>
        public void UpdateUI()
		{
			// && binds tighter than ||, so this reads (tutorial and id 1) or (not tutorial and id
			// not 1).
			if (Core.Player.Missions.IsTutorial() && missionId == 1 || !Core.Player.Missions.IsTutorial() && missionId != 1)
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}			
			MissionData missionData		= Core.GameData.Missions.GetMission(missionId);
			nameField.text		= Core.Localizator.Get(missionData.missionName);
			iconImage.sprite	= missionData.MissionSprite;
			
			System.TimeSpan time = new System.TimeSpan(0, 0, missionData.durationSeconds); 
 			// Hours are not wrapped into days, so 90061 seconds shows as 25h 1m 1s.
 			int hours = (int)time.TotalHours;
			int mins = (int)(time.TotalMinutes % 60);
			int secs = (int)(time.TotalSeconds % 60);	
			timeField.text = string.Format("{0}h {1}m {2}s", StringsCache.GetNumberWithZero(hours),StringsCache.GetNumberWithZero(mins), StringsCache.GetNumberWithZero(secs));

			// All reward slots are hidden first so that only this mission's own reward types stay
			// visible.
			foreach (GameObject obj in rewardObjects)
			{
				obj.SetActive(false);
			}
			
			foreach (Reward reward in missionData.rewards)
			{
				// Slot 0 holds soft money, 1 hard money and 2 the max creature; the soft reward is
				// scaled by the current soft income speed.
				if (reward.type == RewardType.MaxCreature)
				{
					rewardObjects[2].SetActive(true);
				}
				else if (reward.type == RewardType.MoneySoftBySoftSpeed)
				{
					rewardObjects[0].SetActive(true);
					softRewardField.text = NUtils.FormatMoney(reward.value * GameManager.gameController.MoneySoftSpeed);
				}
				else if (reward.type == RewardType.MoneyHard)
				{
					rewardObjects[1].SetActive(true);
					hardRewardField.text = NUtils.FormatMoney(reward.value);
				}
			}
		}
	}
}
