/*
 * Shows a finished mission's rewards one page at a time, then a summary. Show grants every reward,
 * finishes the mission and reports the rewards to analytics all at once. After that, the collect
 * button only steps through the pages and finally opens the empty-missions window.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
	public class UIMissionRewards : UIBase
	{
		[SerializeField] GameObject[] rewardObjects;
		[SerializeField] Text softField;
		[SerializeField] Text hardField;
		[SerializeField] Button collectBtn;
		[SerializeField] Text progressField;
		[SerializeField] GameObject topLayout;

		private Reward[] rewards;
		private int currentRewardIndex;

		public override void Init()
		{
			base.Init();

			// With three rewards, Show displays page 1 and leaves the index at 1. Clicks at 1 and
			// 2 show pages 2 and 3, the click at 3 shows the summary, and the click at 4 closes
			// the window.
			collectBtn.onClick.AddListener(() =>
			{
				if (currentRewardIndex <= rewards.Length)
				{
					updateCurrentReward();
				}
				else
				{
					Hide();
					Core.UI.missionEmpty.Show();
				}
			});
		}

		public void Show(int missionId, Reward[] rewards)
		{
			Show();

			foreach (var rewardObject in rewardObjects)
			{
				rewardObject.SetActive(false);
			}
			foreach (var reward in rewards)
			{
				if (reward.type == RewardType.MoneySoftBySoftSpeed)
				{
					softField.text = NUtils.FormatMoney(reward.value * GameManager.gameController.MoneySoftSpeed);
				}
				else if (reward.type == RewardType.MoneyHard)
				{
					hardField.text = NUtils.FormatMoney(reward.value);
				}
			}

			this.rewards = rewards;
			currentRewardIndex = 0;
			updateCurrentReward();

			// Builds one analytics entry per reward: the type name followed by a detail. The
			// detail is the last creature in the last planet's collection, the hard amount
			// (MoneyHard with 50 gives MoneyHard50) or the base-10 log of the soft amount (1000
			// gives 3). Entries are joined with slashes.
			var rewardChestOption = new string[rewards.Length];
			int rewardOptionNumber = 0;
			foreach (var reward in rewards)
			{
				switch (reward.type)
				{
					case RewardType.MaxCreature:
						var count = Core.Player.PlanetsSave.LastPlanet.collection.Count;
						var lastCreatureInList = Core.Player.PlanetsSave.LastPlanet.collection[count - 1];
						rewardChestOption[rewardOptionNumber] = reward.type.ToString() + lastCreatureInList;
						break;
					case RewardType.MoneyHard:
						rewardChestOption[rewardOptionNumber] = reward.type.ToString() + reward.value;

						break;
					case RewardType.MoneySoftBySoftSpeed:
						rewardChestOption[rewardOptionNumber] = reward.type.ToString() + BigInteger.Log10(reward.value * GameManager.gameController.MoneySoftSpeed);
						break;
				}
				// Rewards are taken here, before any page is clicked, so the pages that follow
				// only display them.
				reward.Take(false);
				Core.Player.Missions.FinishMission();
				rewardOptionNumber++;
			}
			var missionData = Core.GameData.Missions.GetMission(missionId);
			Core.Analytics.SendMissionEvent(missionId.ToString(), missionData.durationSeconds, string.Join("/", rewardChestOption));
		}

		private void updateCurrentReward()
		{
			// A reward page uses slot 3 for a creature, 0 for soft and 1 for hard money, with a
			// counter such as 2/3. Past the last reward it shows the summary with every reward
			// slot; there a creature uses slot 3 when there are more than two rewards, otherwise
			// slot 2.
			if (currentRewardIndex < rewards.Length)
			{
				foreach (var rewardObject in rewardObjects)
				{
					rewardObject.SetActive(false);
					topLayout.SetActive(false);
				}
				var reward = rewards[currentRewardIndex];
				if (reward.type == RewardType.MaxCreature)
				{
					rewardObjects[3].SetActive(true);
				}
				else if (reward.type == RewardType.MoneySoftBySoftSpeed)
				{
					topLayout.SetActive(true);
					rewardObjects[0].SetActive(true);
				}
				else if (reward.type == RewardType.MoneyHard)
				{
					topLayout.SetActive(true);
					rewardObjects[1].SetActive(true);
				}
				progressField.gameObject.SetActive(true);
				progressField.text = string.Format("{0}/{1}", currentRewardIndex + 1, rewards.Length);
			}
			else
			{
				progressField.gameObject.SetActive(false);
				topLayout.SetActive(true);
				foreach (var reward in rewards)
				{
					if (reward.type == RewardType.MaxCreature)
					{
						if (rewards.Length > 2)
						{
							rewardObjects[3].SetActive(true);
							rewardObjects[2].SetActive(false);
						}
						else
						{
							rewardObjects[2].SetActive(true);
							rewardObjects[3].SetActive(false);
						}
					}
					else if (reward.type == RewardType.MoneySoftBySoftSpeed)
					{
						rewardObjects[0].SetActive(true);
					}
					else if (reward.type == RewardType.MoneyHard)
					{
						rewardObjects[1].SetActive(true);
					}
				}
			}

			currentRewardIndex++;
		}
	}
}
