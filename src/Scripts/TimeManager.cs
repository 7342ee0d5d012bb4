/*
 * Tracks PlayFab server time by storing the last response and adding the unscaled seconds elapsed
 * since then. The time is requested again on resume, and every 4 seconds while no time has arrived
 * but player data is ready. A failed request is retried after one second. The first successful
 * response marks the manager Initialized and lets Core continue into the game.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace Clicker {
	public class TimeManager : MonoBehaviour {
		public bool Initialized = false;
		
		public event OnTimeLoaded onTimeLoaded;
		
		public int DayUniqId {
			get {
				// Built from server time, so it follows the server clock rather than the device
				// clock.
				return int.Parse(Core.Time.serverTime.Year + "" 
				                 + Core.Time.serverTime.Month + "" 
				                 + Core.Time.serverTime.DayOfYear);
			}
		}
		
		public int TicksToDayId(long ticks) {
			DateTime time = new DateTime(ticks, DateTimeKind.Utc);
			return int.Parse(time.Year + "" + time.Month + "" + time.DayOfYear);
		}

		private DateTime serverResponseTime;
		private float secondsFromRequest;
		private float repeatRequestTimer;
		private bool requesting;
		
		public DateTime serverTime { 
			get { return serverResponseTime.AddSeconds(secondsFromRequest); } 
		}

		private void Awake() {
			Initialized = false;
		}

		public void Init () {
			requestTime();
		}

		private void OnApplicationPause(bool pause) {
			if (!pause) {
				requestTime();
			}
		}

		private void requestTime() {
			// The requesting flag allows at most one GetTime call at a time.
			if (requesting || !PlayFabClientAPI.IsClientLoggedIn()) {
				return;
			}
			requesting = true;
			PlayFabClientAPI.GetTime(new GetTimeRequest(), result => {
				requesting = false;
				serverResponseTime = result.Time;
				secondsFromRequest = 0;
				
				bool wasInitialized = Initialized;
				Initialized = true;
				if (!wasInitialized) {
					Core.CheckConnection();
				}
				
				if(Core.Player.Timers.registrationTime == 0) {
					Core.Player.Timers.registrationTime = Core.Time.serverTime.Ticks;
				}
				if (Core.UI.state != UIState.Loading) {
					Core.UI.moneyBox.Check();
				}
				
				if (onTimeLoaded != null) onTimeLoaded();
			}, error => {
				Core.WaitBefore(1, () => {
					requesting = false;
					requestTime();
				});
			});
		}

		private void Update() {
			// Uses unscaled time, so changes to Time.timeScale do not slow this clock.
			secondsFromRequest += UnityEngine.Time.unscaledDeltaTime;
			if (!Initialized && Core.Player.Initialized) {
				repeatRequestTimer += UnityEngine.Time.deltaTime;
				if (repeatRequestTimer > 4) {
					requestTime();
					repeatRequestTimer = 0;
				}
			}
		}
	}
}
