/*
 * Persistent root object that wires the game together. Awake keeps it across scenes and loads the
 * Preload scene. initPreload then creates each manager as a child object and exposes it through a
 * static field. Connect starts the PlayFab login; onAuthComplete either starts server-time sync or
 * goes on offline. CheckConnection loads the Game scene once login and time are both ready, or at
 * once when the check is skipped. Core also runs the delayed save loop and keeps a registry of
 * object pools keyed by name.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using PlayFab;
using PlayFab.ClientModels;


namespace Clicker {
	public class Core : MonoBehaviour {
		public static Core Instance;
		/// <summary>
		/// Created when the class loads, so it exists before any manager. AuthManager and
		/// BoostersManager read and fill this same instance.
		/// </summary>
		public static PlayerData Player = new PlayerData();

		public static ScenesLoader Loader;
		public static UICore UI;
		public static AuthManager Auth;
		public static AppStore Store;
		public static AudioManager Audio;
		public static TimeManager Time;
		public static AdsManager Ads;
		public static TimersManager Timers;
		public static BoostersManager Boosters;
		public static Localization Localizator;
		public static PeriodicAds PeriodicAds;
		public static AnalyticsManager Analytics;

		public static GameData GameData;
		public static GameSettings GameSettings;
		public static LocalSettings LocalSettings;
		
		private static bool connectedPlayfab = false;
		/// <summary>
		/// True only when login succeeded and TimeManager has received server time. Time here is
		/// the TimeManager field, not UnityEngine.Time.
		/// </summary>
		public static bool Connected { get { return connectedPlayfab && Time.Initialized; } }
		
		public static bool Initialized = false;

		/// <summary>
		/// Shared with AuthManager. Request means a save is wanted, InProgress blocks a new upload
		/// until its callback clears it, and Timer holds the seconds left before the upload.
		/// </summary>
		public bool savePlayerDataInProgress { get; set; }
		public bool savePlayerDataRequest { get; set; }
		public float savePlayerDataTimer { get; set; }


		private void Awake () {
			initFirst();
			Loader.LoadScene(ScenesLoader.Preload, onPreloadSceneLoaded);
			Physics.autoSyncTransforms = false;
		}

		public static void WaitBefore(float seconds, Action action) {
			Instance.StartCoroutine(waitBefore(seconds, action));
		}

		private static IEnumerator waitBefore(float seconds, Action action) {
			yield return new WaitForSeconds(seconds);
			action();
		}

		private void initFirst () {
			Instance = this;
			DontDestroyOnLoad(gameObject);
			// Loader has to exist before Awake asks it to load the Preload scene.
			Loader = CreateInstance<ScenesLoader>();
		}
		
		private void initPreload() {
			GameData = new GameData();
			GameSettings = Resources.Load<GameSettings>("Data/GameSettings");
			LocalSettings = new LocalSettings();
			// Registered before GameData.Init and the managers' Init calls, so any OnChanged
			// raised during them already schedules a save.
			Player.OnChanged += onPlayerDataChanged; //do not change the sequence
			GameData.Init();
			
			UI = FindObjectOfType<UICore>();
			Auth = CreateInstance<AuthManager>();
			CreateInstance<GlobalEvents>();
			Store = CreateInstance<AppStore>();
			Audio = CreateInstance<AudioManager>();
			Time = CreateInstance<TimeManager>();
			Ads = CreateInstance<AdsManager>();
			Timers = CreateInstance<TimersManager>();
			Boosters = CreateInstance<BoostersManager>();
			Localizator = CreateInstance<Localization>();
			PeriodicAds = CreateInstance<PeriodicAds>();
			Analytics = CreateInstance<AnalyticsManager>();

			Localizator.Init();
			UI.Init();
			Store.Init();
			Audio.Init();
			Timers.Init();
			Boosters.Init();
			
			// The local copy is loaded before login, so data exists even if PlayFab fails.
			// processUserData later compares server versions against it.
			Auth.LoadLocal();
			
			GlobalEvents.onUpdateDelta += onUpdateDelta;
		}

		/// <summary>
		/// Each player change resets the timer to 0.25 seconds, and one upload starts after it runs
		/// out while none is running. For example, changes at 0.0 and 0.1 seconds give a single
		/// save at about 0.35 seconds.
		/// </summary>
		private void onUpdateDelta(float deltaTime) {
			if (savePlayerDataRequest && !savePlayerDataInProgress) {
				savePlayerDataTimer -= deltaTime;
				if (savePlayerDataTimer < 0) {
					savePlayerDataInProgress = true;
					savePlayerDataRequest = false;
					Auth.SavePlayerData();
				}
			}
		}

		
		private void onPlayerDataChanged () {
			savePlayerDataRequest = true;
			savePlayerDataTimer = 0.25f;
		}

		private void onPreloadSceneLoaded() {
			initPreload();
			Connect();
		}

		public void Connect () {
			connectedPlayfab = false;
			authPlayfab();
			UI.SetState(UIState.Loading);
		}

		private void authPlayfab () {
			Auth.OnAuthComplete += onAuthComplete;
			Auth.Authenticate();
		}

		private void onAuthComplete (bool success) {
			Auth.OnAuthComplete -= onAuthComplete;
			// Runs whether login succeeded or not.
			Player.Init();
			
			connectedPlayfab = success;
			if (!success) {
				UI.PreLobbyInit();
				// Passing false skips the Connected check, so a failed login still loads the Game
				// scene and plays offline.
				CheckConnection(false);
			}
			else {
				Time.Init();
				
				UI.PreLobbyInit();
				// If server time has not arrived yet this does nothing. TimeManager calls
				// CheckConnection again on its first time response.
				CheckConnection();
			}
		}
		
		public static void CheckConnection (bool check = true) {
			if (Connected || !check) {
				UI.loader.SetComplete();
				Loader.LoadScene(ScenesLoader.Game, Instance.onGameSceneLoaded);
			}
		}

		private void onGameSceneLoaded() {
			UI.SetState(UIState.Game);
			Initialized = true;
			
			Audio.PlayLobbyTheme();

			UI.moneyBox.Check();
			UI.vipDailyReward.Check();
			UI.game.enableVipIfNeeded();

			WaitBefore(2f, () => UI.vip.ShowAgressive());
		}

		public static void LoadGameScene(OnSceneLoaded callback=null) {
			UI.SetState(UIState.Loading);
			Loader.LoadScene(ScenesLoader.Game, () => {
				Instance.onGameSceneLoaded();
				if (callback != null) callback();
			});
		}

		/// <summary>
		/// Each manager gets its own GameObject named after its type and parented under Core, so it
		/// survives scene loads along with Core.
		/// </summary>
		public static T CreateInstance<T>() where T : MonoBehaviour {
			GameObject obj = new GameObject(typeof(T).Name);
			obj.transform.SetParent(Instance.transform);
			return obj.AddComponent<T>();
		}
		
		private static Dictionary<string, PoolController> pools;
		
		/// <summary>
		/// Pools are keyed by the template's name, and a second call with the same name is ignored
		/// even if number differs. The controller object has no parent, so PoolController.Awake
		/// marks it DontDestroyOnLoad.
		/// </summary>
		public static void CreatePool(GameObject obj, int number) {
			if (pools == null) pools = new Dictionary<string, PoolController>();
			if (pools.ContainsKey(obj.name)) return;
			
			GameObject controller = new GameObject ("pool___" + obj.name);
			PoolController pc = controller.AddComponent<PoolController>();
			pc.Init(obj, number);
			pools.Add(obj.name, pc);
		}
		
		public static T GetFromPool <T>(string name) where T : MonoBehaviour {
			if (!pools.ContainsKey(name)) {
				Debug.LogError("there is no pool with the name " + name);
				return null;
			}
			return pools[name].Get<T>(null);
		}
		
		public static GameObject GetFromPool(string name) {
			if (!pools.ContainsKey(name)) {
				Debug.LogError("there is no pool with the name " + name);
				return null;
			}
			return pools[name].Get(null);
		}
		
		/// <summary>
		/// The lookup uses obj.name. PoolController sets each copy's name to the template's name,
		/// so returned objects find their pool.
		/// </summary>
		public static void ReturnToPool(GameObject obj) {
			if (!pools.ContainsKey(obj.name)) {
				Debug.LogError("there is no pool with the name " + obj.name);
				return;
			}
			pools[obj.name].Return(obj);
		}
		

	}
}
