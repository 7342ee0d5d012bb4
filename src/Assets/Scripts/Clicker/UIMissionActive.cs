/*
 * Window for the mission under way. It shows the mission's name, icon, rewards and countdown, and
 * it lets the player cut the remaining time by watching a rewarded ad. Once the mission is no
 * longer in progress, collecting hands its rewards to the rewards window. Every method reads
 * Core.Player.Missions.missionInProgress, so an active mission is expected, which is how UIMap
 * opens this window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
	public class UIMissionActive : UIBase
	{
		[SerializeField] Button collectBtn;
		[SerializeField] Button adsBtn;
		[SerializeField] Text timeField;
		[SerializeField] GameObject timeObject;
		[SerializeField] GameObject completeObject;
		[SerializeField] GameObject[] rewardObjects;
		[SerializeField] Text softRewardField;
		[SerializeField] Text hardRewardField;
		[SerializeField] Text nameField;
		[SerializeField] Image iconImage;


		private float lastTimerUpdate;

		public override void Init()
		{
			base.Init();

			collectBtn.onClick.AddListener(() =>
			{
				var missionSave = Core.Player.Missions.missionInProgress;
				var mission = Core.GameData.Missions.GetMission(missionSave.missionId);

				// Clicks do nothing while the mission is still in progress; the button is also not
				// interactable then.
				var isInProgress = Core.Player.Missions.IsInProgress();
				if (!isInProgress)
				{
					Hide();
					Core.UI.missionRewards.Show(Core.Player.Missions.missionInProgress.missionId, mission.rewards);
				}
			});

			adsBtn.onClick.AddListener(() =>
			{
				if (Core.Ads.IsReady)
				{
					// Disabled so that repeated taps cannot start a second ad; updateUI enables it
					// again after the reward callback.
					adsBtn.interactable = false;
					Core.Ads.ShowRewarded(() =>
					{
						// Passes 30 * 60 = 1800 to MinusTime, then redraws so the collect button
						// turns on if the time has run out.
						Core.Player.Missions.MinusTime(30 * 60);
						updateUI();
						updateTimer();
					}, AdsPlacement.mission, Core.Player.Missions.missionInProgress.missionId.ToString());
				}
			});
		}

		public override void Show()
		{
			base.Show();

			updateUI();
			updateTimer();
		}

		private void Update()
		{
			lastTimerUpdate += Time.deltaTime;
			if (lastTimerUpdate > 1)
			{
				updateTimer();
			}
		}

		/// <summary>
		/// Called about once a second from Update. A missing or expired timer falls back to
		/// updateUI, so the view switches to the complete state.
		/// </summary>
		private void updateTimer()
		{
			lastTimerUpdate = 0;

			var missionSave = Core.Player.Missions.missionInProgress;
			var mission = Core.GameData.Missions.GetMission(missionSave.missionId);
			var timer = Core.Player.Timers.GetTimerById(missionSave.timerId);
			var timerSeconds = timer != null ? timer.SecondsLeft : 0;
			if (timerSeconds <= 0)
			{
				updateUI();
				return;
			}

			var time = new TimeSpan(0, 0, timerSeconds);
			int hours = (int)time.TotalHours;
			int minutes = (int)(time.TotalMinutes % 60);
			int seconds = (int)(time.TotalSeconds % 60);

			timeField.text = string.Format("{0}h {1}m {2}s", StringsCache.GetNumberWithZero(hours), StringsCache.GetNumberWithZero(minutes), StringsCache.GetNumberWithZero(seconds));
		}

		private void updateUI()
		{
			var missionSave = Core.Player.Missions.missionInProgress;
			var mission = Core.GameData.Missions.GetMission(missionSave.missionId);
			var isInProgress = Core.Player.Missions.IsInProgress();

			collectBtn.interactable = !isInProgress;
			adsBtn.interactable = true;
			// The ad button shows only while the mission runs and an ad is ready.
			adsBtn.gameObject.SetActive(Core.Ads.IsReady && isInProgress);

			nameField.text = Core.Localizator.Get(mission.missionName);
			iconImage.sprite = mission.MissionSprite;
			timeObject.SetActive(isInProgress);
			completeObject.SetActive(!isInProgress);

			foreach (var rewardObject in rewardObjects)
			{
				rewardObject.SetActive(false);
			}

			// Reward slots are fixed: 0 for soft money, 1 for hard money, 2 for the max creature.
			// Soft money scales with current income, e.g. a value of 60 at speed 10 shows 600.
			foreach (var reward in mission.rewards)
			{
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
