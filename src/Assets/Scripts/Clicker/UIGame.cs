/*
 * Drives the main in-game HUD: it wires the creatures, upgrades, boosters, map, magnet and VIP
 * buttons, and refreshes them whenever Core.Player raises OnChanged. Each change re-reads the
 * booster timers and shows or hides buttons from the current planet's state. It also updates four
 * attention badges, which light when a per-planet value differs from the one last seen and clear
 * when the matching button is clicked. Update runs every frame to fill the bubble and magnet bars
 * and rewrite the booster countdowns from the timers cached in onPlayerChanged.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
	public class UIGame : UIBase
	{
		[SerializeField] Button creaturesBtn;
		[SerializeField] Button upgradesBtn;
		[SerializeField] Button boostersBtn;
		[SerializeField] Button mapBtn;

		[SerializeField] Image bubbleProgressImage;
		[SerializeField] Text bubbleProgressField;

		[SerializeField] Button magnetBtn;
		[SerializeField] Image magnetProgressImage;
		[SerializeField] GameObject magnetOffObject;
		[SerializeField] GameObject magnetOnObject;

		[SerializeField] GameObject creaturesBonusObject;
		[SerializeField] Text creaturesBonusTimerField;

		[SerializeField] GameObject bubbleBonusObject;
		[SerializeField] Text bubbleBonusTimerField;

		[SerializeField] Text fullField;

		[SerializeField] public StarterPackButton starterPackButton;

		[SerializeField] public Button vipButton;

		/// <summary>
		/// Cached by onPlayerChanged and read every frame by updateBoostersTimers; null until the
		/// first player change, or when no timer with that id exists.
		/// </summary>
		private PlayerTimer creaturesBoosterTimer;
		private PlayerTimer bubbleBoosterTimer;

		[SerializeField] public EpochsList epochsList;

		[SerializeField] GameObject attentionCreatures;
		[SerializeField] GameObject attentionUpgrades;
		[SerializeField] GameObject attentionBoosters;
		[SerializeField] GameObject attentionMap;

		/// <summary>
		/// Each pair is a snapshot keyed by planet id over every planet in game data. The bool
		/// marks that the snapshot exists, so it is built only once, on the first update after the
		/// player is initialized.
		/// </summary>
		bool mapAttentionInitialized = false;
		Dictionary<int, bool> mapAttentionDic;
		bool boostersAttentionInitialized = false;
		Dictionary<int, bool> boostersAttentionDic;
		bool upgradesAttentionInitialized = false;
		Dictionary<int, int> upgradesAttentionDic;
		bool creaturesAttentionInitialized = false;
		Dictionary<int, int> creaturesAttentionDic;

		/// <summary>
		/// Subscribes to Core.Player.OnChanged without ever unsubscribing, so the HUD keeps
		/// reacting while hidden. All badges start off, and the VIP button stays hidden until
		/// enableVipIfNeeded runs.
		/// </summary>
		public override void Init()
		{
			base.Init();

			creaturesBtn.onClick.AddListener(onClickCreatures);
			upgradesBtn.onClick.AddListener(onClickUpgrades);
			boostersBtn.onClick.AddListener(onClickBoosters);
			mapBtn.onClick.AddListener(onClickMap);

			magnetBtn.onClick.AddListener(onClickMagnet);

			vipButton.onClick.AddListener(() => Core.UI.vip.Show());
			vipButton.gameObject.SetActive(false);

			starterPackButton.Init();

			epochsList.Init();

			Core.Player.OnChanged += onPlayerChanged;

			attentionCreatures.SetActive(false);
			attentionBoosters.SetActive(false);
			attentionMap.SetActive(false);
			attentionUpgrades.SetActive(false);
		}

		private void onPlayerChanged()
		{
			updateMagnetActive();

			// Timers are fetched again on every change so that a newly started booster is picked
			// up; a bonus object is shown only for a timer that exists and has not finished.
			creaturesBoosterTimer = Core.Player.Timers.GetTimerById(Core.Player.Timers.discountBoosterTimerId);
			creaturesBonusObject.SetActive(creaturesBoosterTimer != null && !creaturesBoosterTimer.IsFinished);

			bubbleBoosterTimer = Core.Player.Timers.GetTimerById(Core.Player.Timers.bubbleBoosterTimerId);
			bubbleBonusObject.SetActive(bubbleBoosterTimer != null && !bubbleBoosterTimer.IsFinished);

			// Boosters and map buttons appear once the current planet's collection contains the
			// configured lock creature; the epoch list appears only when the planet has two or
			// more epochs.
			creaturesBtn.gameObject.SetActive(Core.Player.PlanetsSave.CurrentPlanet.GetAvailableForPurchaseCreatures().Count > 0);
			upgradesBtn.gameObject.SetActive(Core.Player.PlanetsSave.CurrentPlanet.HasAnyUpgradesAvailable());
			boostersBtn.gameObject.SetActive(Core.Player.PlanetsSave.CurrentPlanet.collection.Contains(Core.GameData.Gameplay.boostersCreatureLock));
			mapBtn.gameObject.SetActive(Core.Player.PlanetsSave.CurrentPlanet.collection.Contains(Core.GameData.Gameplay.mapCreatureLock));

			epochsList.gameObject.SetActive(Core.Player.PlanetsSave.CurrentPlanet.epochs.Count > 1);

			updateCreatureAttention();
			updateUpgradesAttention();
			updateBoostersAttention();
			updateMapAttention();

			// This path only hides the VIP button once VIP is active; showing it is left to
			// enableVipIfNeeded.
			if (vipButton.gameObject.activeInHierarchy)
			{
				if (Core.Store.VipActive)
				{
					vipButton.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Shows the VIP button only when VIP is not active and the tutorial is over, and hides it
		/// otherwise.
		/// </summary>
		public void enableVipIfNeeded()
		{
			Core.UI.game.vipButton.gameObject.SetActive(!Core.Store.VipActive && GameManager.tutorialState == TutorialState.NotInTutorial);
		}

		/// <summary>
		/// The first call after the player is initialized records, for each planet, whether its
		/// collection already holds the map lock creature (false for planets not owned). Later
		/// calls light the badge when the current planet's value differs from that record, e.g.
		/// false to true after the lock creature is bought, then store the new value so the same
		/// change does not light it again.
		/// </summary>
		private void updateMapAttention()
		{
			if (!mapAttentionInitialized)
			{
				if (!Core.Player.Initialized)
				{
					return;
				}

				mapAttentionDic = new Dictionary<int, bool>();
				mapAttentionInitialized = true;

				foreach (var planet in Core.GameData.Planets.planets)
				{
					mapAttentionDic.Add(planet.id, false);
					if (Core.Player.PlanetsSave.HasPlanet(planet.id))
					{
						mapAttentionDic[planet.id] = Core.Player.PlanetsSave.GetPlanet(planet.id).collection.Contains(Core.GameData.Gameplay.mapCreatureLock);
					}
				}
			}

			if (mapAttentionInitialized)
			{
				var anyLock = Core.Player.PlanetsSave.CurrentPlanet.collection.Contains(Core.GameData.Gameplay.mapCreatureLock);
				if (mapAttentionDic[Core.Player.PlanetsSave.currentPlanetId] != anyLock)
				{
					attentionMap.SetActive(true);
					mapAttentionDic[Core.Player.PlanetsSave.currentPlanetId] = anyLock;
				}

				// Also lights the badge for a mission that is active but not in progress, the
				// state in which UIMissionActive enables its collect button; while that lasts,
				// each player change lights it again even after a map click cleared it.
				bool hasMission = Core.Player.Missions.HasActiveMission() && !Core.Player.Missions.IsInProgress();
				if (hasMission)
				{
					attentionMap.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Same snapshot-and-compare scheme as updateMapAttention, using the boosters lock
		/// creature.
		/// </summary>
		private void updateBoostersAttention()
		{
			if (!boostersAttentionInitialized)
			{
				if (!Core.Player.Initialized)
				{
					return;
				}

				boostersAttentionDic = new Dictionary<int, bool>();
				boostersAttentionInitialized = true;

				foreach (var planet in Core.GameData.Planets.planets)
				{
					boostersAttentionDic.Add(planet.id, false);
					if (Core.Player.PlanetsSave.HasPlanet(planet.id))
					{
						boostersAttentionDic[planet.id] = Core.Player.PlanetsSave.GetPlanet(planet.id).collection.Contains(Core.GameData.Gameplay.boostersCreatureLock);
					}
				}
			}

			if (boostersAttentionInitialized)
			{
				var anyLock = Core.Player.PlanetsSave.CurrentPlanet.collection.Contains(Core.GameData.Gameplay.boostersCreatureLock);
				if (boostersAttentionDic[Core.Player.PlanetsSave.currentPlanetId] != anyLock)
				{
					attentionBoosters.SetActive(true);
					boostersAttentionDic[Core.Player.PlanetsSave.currentPlanetId] = anyLock;
				}
			}
		}

		/// <summary>
		/// Tracks the count of available upgrades per planet, so any change in either direction
		/// lights the badge: 3 to 2 after a purchase lights it just as 2 to 3 does.
		/// </summary>
		private void updateUpgradesAttention()
		{
			if (!upgradesAttentionInitialized)
			{
				if (!Core.Player.Initialized)
				{
					return;
				}

				upgradesAttentionDic = new Dictionary<int, int>();
				upgradesAttentionInitialized = true;

				foreach (var planet in Core.GameData.Planets.planets)
				{
					upgradesAttentionDic.Add(planet.id, 0);
					if (Core.Player.PlanetsSave.HasPlanet(planet.id))
					{
						upgradesAttentionDic[planet.id] = Core.Player.PlanetsSave.GetPlanet(planet.id).GetAvailableUpgradesNumber();
					}
				}
			}

			if (upgradesAttentionInitialized)
			{
				var anyUpgradeAvailable = Core.Player.PlanetsSave.CurrentPlanet.GetAvailableUpgradesNumber();
				if (upgradesAttentionDic[Core.Player.PlanetsSave.currentPlanetId] != anyUpgradeAvailable)
				{
					attentionUpgrades.SetActive(true);
					upgradesAttentionDic[Core.Player.PlanetsSave.currentPlanetId] = anyUpgradeAvailable;
				}
			}
		}

		/// <summary>
		/// Same count comparison as updateUpgradesAttention, using the number of creatures
		/// available for purchase.
		/// </summary>
		private void updateCreatureAttention()
		{
			if (!creaturesAttentionInitialized)
			{
				if (!Core.Player.Initialized)
				{
					return;
				}

				creaturesAttentionDic = new Dictionary<int, int>();
				creaturesAttentionInitialized = true;

				foreach (var planet in Core.GameData.Planets.planets)
				{
					creaturesAttentionDic.Add(planet.id, 0);
					if (Core.Player.PlanetsSave.HasPlanet(planet.id))
					{
						creaturesAttentionDic[planet.id] = Core.Player.PlanetsSave.GetPlanet(planet.id).GetAvailableForPurchaseCreatures().Count;
					}
				}
			}

			if (creaturesAttentionInitialized)
			{
				var anyPurchaseCreaturesAvailable = Core.Player.PlanetsSave.CurrentPlanet.GetAvailableForPurchaseCreatures().Count;
				if (creaturesAttentionDic[Core.Player.PlanetsSave.currentPlanetId] != anyPurchaseCreaturesAvailable)
				{
					attentionCreatures.SetActive(true);
					creaturesAttentionDic[Core.Player.PlanetsSave.currentPlanetId] = anyPurchaseCreaturesAvailable;
				}
			}
		}

		/// <summary>
		/// The magnet button appears only after at least one magnet upgrade (upgradeIndex above 0);
		/// the on and off objects mirror the shared GameManager.isMagnetActive flag.
		/// </summary>
		private void updateMagnetActive()
		{
			var magnetUpgradeIndex = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.Magnet);
			magnetBtn.gameObject.SetActive(magnetUpgradeIndex.upgradeIndex > 0);

			magnetOffObject.SetActive(!GameManager.isMagnetActive);
			magnetOnObject.SetActive(GameManager.isMagnetActive);
		}

		private void Update()
		{
			updateBubbleProgressUI();
			updateMagnetProgressUI();

			updateBoostersTimers();
		}

		/// <summary>
		/// Splits the remaining whole seconds into minutes and seconds, e.g. 125 gives 2 and 5. A
		/// missing or finished timer hides its bonus object, and only onPlayerChanged shows it
		/// again.
		/// </summary>
		private void updateBoostersTimers()
		{
			if (creaturesBoosterTimer != null && !creaturesBoosterTimer.IsFinished)
			{
				var secondsLeft = creaturesBoosterTimer.SecondsLeft;
				creaturesBonusTimerField.text = string.Format(
					"{0:00}m {1:00}s",
					StringsCache.GetNumberWithZero(secondsLeft / 60),
					StringsCache.GetNumberWithZero(secondsLeft % 60)
				);
			}
			else
			{
				creaturesBonusObject.SetActive(false);
			}

			if (bubbleBoosterTimer != null && !bubbleBoosterTimer.IsFinished)
			{
				var bubbleSecondsLeft = bubbleBoosterTimer.SecondsLeft;
				bubbleBonusTimerField.text = string.Format(
					"{0:00}m {1:00}s",
					StringsCache.GetNumberWithZero(bubbleSecondsLeft / 60),
					StringsCache.GetNumberWithZero(bubbleSecondsLeft % 60)
				);
			}
			else
			{
				bubbleBonusObject.SetActive(false);
			}
		}

		/// <summary>
		/// The bar is full when the first epoch has no space to spawn. Otherwise it fills by
		/// elapsed time over the spawn period and shows the remaining seconds rounded up: with a 10
		/// s period and 3.2 s elapsed, the fill is 0.32 and the label reads 7.
		/// </summary>
		private void updateBubbleProgressUI()
		{
			var isFull = !GameManager.gameController.epochsList[0].EnoughSpaceForSpawn;
			if (isFull)
			{
				bubbleProgressImage.fillAmount = 1;
				fullField.gameObject.SetActive(true);
			}
			else
			{
				float percent = Mathf.Clamp01(GameManager.timeFromLastBubbleSpawn / GameManager.bubbleSpawnPeriod);
				bubbleProgressImage.fillAmount = percent;
				var secondsLeft = Mathf.CeilToInt((1 - percent) * GameManager.bubbleSpawnPeriod);
				bubbleProgressField.text = StringsCache.GetNumber(secondsLeft);
				fullField.gameObject.SetActive(false);
			}

		}

		private void updateMagnetProgressUI()
		{
			float percent = Mathf.Clamp01(GameManager.timeFromLastMagnet / GameManager.magnetPeriod);
			magnetProgressImage.fillAmount = percent;
		}

		/// <summary>
		/// Flips the shared magnet flag and redraws the on/off state at once instead of waiting for
		/// a player change.
		/// </summary>
		private void onClickMagnet()
		{
			GameManager.isMagnetActive = !GameManager.isMagnetActive;
			updateMagnetActive();
		}

		/// <summary>
		/// Each navigation button triggers the periodic ads check and clears its own attention
		/// badge.
		/// </summary>
		private void onClickMap()
		{
			Core.UI.SetState(UIState.Map);
			Core.PeriodicAds.Trigger();
			Core.Audio.PlayUI(AudioManager.UISoundType.UIToMap);

			attentionMap.SetActive(false);
		}

		private void onClickBoosters()
		{
			Core.UI.SetState(UIState.Boosters);
			Core.PeriodicAds.Trigger();

			attentionBoosters.SetActive(false);
		}
		private void onClickUpgrades()
		{
			Core.UI.upgrades.Show();
			Core.PeriodicAds.Trigger();

			attentionUpgrades.SetActive(false);
		}

		private void onClickCreatures()
		{
			Core.UI.creatures.Show();
			Core.PeriodicAds.Trigger();

			attentionCreatures.SetActive(false);
		}
	}
}
