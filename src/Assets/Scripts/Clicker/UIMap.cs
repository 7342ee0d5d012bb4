/*
 * Map window that lists the planets and opens the missions. Each planet button either switches to
 * an owned planet and returns to the game, or buys that planet and redraws the map. While it is
 * shown it redraws on Core.Player.OnChanged, and Update refreshes the mission countdown about once
 * a second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
	public class UIMap : UIBase
	{
		[SerializeField] Button missionsBtn;
		[SerializeField] Text missionsTimer;
		[SerializeField] GameObject missionAttention;
		[SerializeField] GameObject missionTimerObject;
		[SerializeField] PlanetBtn[] planetItems;

		[SerializeField] Color lockColor;

		private float lastTimerUpdate;

		public override void Init()
		{
			base.Init();

			foreach (var planetItem in planetItems)
			{
				// The id is copied into a local, so each click handler keeps the id of its own
				// button.
				var planetId = planetItem.planetId;
				planetItem.btn.onClick.AddListener(
					() =>
					{
						var planetData = Core.GameData.Planets.GetPlanet(planetId);
						if (Core.Player.PlanetsSave.HasPlanet(planetId))
						{
							Core.Player.PlanetsSave.SetCurrentPlanet(planetId, true);
							Core.UI.SetState(UIState.Game);
							Core.Audio.PlayUI(AudioManager.UISoundType.UIToMap);
						}
						else
						{
							// After a purchase the player stays on the map, and updateUI then
							// draws the planet as unlocked.
							if (Core.Player.SpendMoney(planetData.GetPrice(), GameCategory.planet, GameScreen.map, planetData.planetName))
							{
								Core.Player.PlanetsSave.AddPlanet(planetId, true);
								updateUI();
							}
						}
					}
				);
			}

			missionsBtn.onClick.AddListener(() =>
			{
				var hasActive = Core.Player.Missions.HasActiveMission();
				if (!hasActive)
				{
					Core.UI.missionEmpty.Show();
				}
				else
				{
					Core.UI.missionActive.Show();
				}

				missionAttention.SetActive(false);
			});
		}

		/// <summary>
		/// Subscribing on Show and unsubscribing on Hide keeps a hidden map from redrawing on
		/// player changes.
		/// </summary>
		public override void Show()
		{
			base.Show();

			updateUI();
			updateTimer();

			Core.Player.OnChanged += onPlayerDataChanged;
		}

		public override void Hide()
		{
			base.Hide();

			Core.Player.OnChanged -= onPlayerDataChanged;
		}

		private void onPlayerDataChanged()
		{
			updateUI();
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
		/// Resets the once-a-second counter first. A missing or expired timer redraws the UI
		/// instead, so the badge and timer visibility follow the mission state. Hours come from
		/// TotalHours and do not wrap at 24: 90061 seconds reads 25h 1m 1s.
		/// </summary>
		private void updateTimer()
		{
			lastTimerUpdate = 0;
			if (!Core.Player.Missions.HasActiveMission())
			{
				return;
			}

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

			missionsTimer.text = string.Format("{0}h {1}m {2}s", StringsCache.GetNumberWithZero(hours), StringsCache.GetNumberWithZero(minutes), StringsCache.GetNumberWithZero(seconds));
		}

		private void updateUI()
		{
			// The badge marks a mission that is active but not in progress; the timer shows only
			// while a mission is in progress.
			missionAttention.SetActive(Core.Player.Missions.HasActiveMission() && !Core.Player.Missions.IsInProgress());
			missionTimerObject.SetActive(Core.Player.Missions.IsInProgress());

			foreach (var planetItem in planetItems)
			{
				var planetData = Core.GameData.Planets.GetPlanet(planetItem.planetId);
				var unlocked = Core.Player.PlanetsSave.HasPlanet(planetItem.planetId);
				var selected = Core.Player.PlanetsSave.currentPlanetId == planetItem.planetId;

				planetItem.titleField.text = Core.Localizator.Get(planetData.planetName);
				planetItem.priceField.text = NUtils.FormatMoney(planetData.GetPrice().priceValue);
				planetItem.youAreHere.SetActive(selected);

				planetItem.lockTitleField.gameObject.SetActive(!unlocked);
				planetItem.titleField.gameObject.SetActive(unlocked);
				planetItem.priceField.gameObject.SetActive(!unlocked);
				// Locked planets show the lock title and the price and are tinted with lockColor.
				planetItem.planetImage.color = unlocked ? Color.white : lockColor;
			}
		}
	}

	/// <summary>
	/// Inspector-set references for one planet entry on the map.
	/// </summary>
	[Serializable]
	public class PlanetBtn
	{
		public int planetId;
		public Text priceField;
		public Button btn;
		public GameObject youAreHere;
		public Text titleField;
		public Text lockTitleField;
		public Image planetImage;
	}
}
