/*
 * Signs the player in to PlayFab with the Android device identifier and creates an account if none
 * exists. It then fetches the stored user data and merges it into the shared Core.Player, and
 * reports the result through OnAuthComplete. Saving goes the other way: SavePlayerData uploads
 * Core.Player's dictionary and writes a local JSON copy. It sets the save flags on Core.Instance
 * so that Core's update loop retries after a short delay. LoadLocal restores the local copy at
 * startup, before any login.
 */
using System;
using System.Numerics;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;

namespace Clicker {
	public class AuthManager : MonoBehaviour {
		/// <summary>
		/// Raised with true only when login, data fetch and processing all succeed, and with false
		/// when any of them fails. It may be null, so every call is guarded.
		/// </summary>
		public OnAuthComplete	OnAuthComplete;
		public string			PlayFabUserId;
		/// <summary>
		/// Reset at the start of each SavePlayerData call and set by its error callback. A success
		/// callback that still finds it true asks for one more save after 0.5 seconds.
		/// </summary>
		private bool 			saveIssues;

		public void Authenticate () {
			PlayFabClientAPI.LoginWithAndroidDeviceID(
				new LoginWithAndroidDeviceIDRequest {
					CreateAccount = true,
					AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
				},
				result => {
					PlayFabUserId = result.PlayFabId;
					onLoginSuccess();
				}, 
				error => {
					onLoginError(error);
				}
			);
		}

		public void SavePlayerData() {
			if (PlayFabClientAPI.IsClientLoggedIn()) {
				Dictionary<string, string> data = Core.Player.GetDict();
				saveIssues = false;
				PlayFabClientAPI.UpdateUserData(
					new UpdateUserDataRequest {
						Data = data
					}, 
					result=> {
						Debug.Log("Successfully updated user data");
						if(saveIssues) {
							Core.Instance.savePlayerDataRequest = true;
							Core.Instance.savePlayerDataInProgress = false;
							Core.Instance.savePlayerDataTimer = 0.5f;
						} else {
							Core.Instance.savePlayerDataRequest = false;
							Core.Instance.savePlayerDataInProgress = false;
						}
					},
					error=> {
						Debug.Log("Got error setting user data Ancestor to Arthur");
						Debug.Log(error.GenerateErrorReport());
						saveIssues = true;
						Core.Instance.savePlayerDataRequest = true;
						Core.Instance.savePlayerDataInProgress = false;
						Core.Instance.savePlayerDataTimer = 0.5f;
					}
				);
			} else {
				// When no one is logged in, the same flags are set but with a longer 1 second
				// retry delay.
				Debug.LogWarning("You are trying to save user data without user login");
				Core.Instance.savePlayerDataRequest = true;
				Core.Instance.savePlayerDataInProgress = false;
				Core.Instance.savePlayerDataTimer = 1.0f;
			}
			// Runs straight away whether or not anyone is logged in, without waiting for the
			// upload's callback.
			SaveLocal();
		}
		
		private void onLoginSuccess() {
			Debug.Log("login success");
			AppMetrica.Instance.SetUserProfileID(PlayFabUserId);
			// OnAuthComplete fires only after this fetch, so callers see login and data loading as
			// one step.
			getUserData();
		}
		
		private void onLoginError(PlayFabError error) {
			Debug.LogError(error.GenerateErrorReport());
			if(OnAuthComplete != null) OnAuthComplete(false);
		}

		private void getUserData() {
			PlayFabClientAPI.GetUserData(
				new GetUserDataRequest {
					PlayFabId = PlayFabUserId,
					Keys = null
				},
				result => {
					Debug.Log("Got user data success");
					if(processUserData(result)) {
						if(OnAuthComplete != null) OnAuthComplete(true);
					} else {
						Debug.LogError("Process user data error");
						if(OnAuthComplete != null) OnAuthComplete(false);
					}
				},
				error => {
					Debug.Log("Got error retrieving user data:");
					// A failed fetch is handled like a failed login: it is logged and
					// OnAuthComplete(false) fires.
					onLoginError(error);
				}
			);
		}
		
		/// <summary>
		/// Server values replace local ones only when the server's Version is greater than
		/// Core.Player.Version. A missing Version counts as 0. For example, local 5 and server 7
		/// loads every key the server has, while server 5 keeps the local data. Keys the server
		/// lacks keep their local values. Values are read with Parse and JsonUtility, so malformed
		/// data throws instead of returning false.
		/// </summary>
		private bool processUserData(GetUserDataResult result) {
			if(result == null || result.Data == null) {
				return false;
			}
			PlayerData player = Core.Player;
			long version = 0;
			if(result.Data.ContainsKey("Version")) {
				version = long.Parse(result.Data["Version"].Value);
			}
			
			if(player.Version < version) {
				if(result.Data.ContainsKey("StarterPack")) {
					player.StarterPack = int.Parse(result.Data["StarterPack"].Value);
				}
				if(result.Data.ContainsKey("GlobalVersion")) {
					player.GlobalVersion = int.Parse(result.Data["GlobalVersion"].Value);
				}
				if(result.Data.ContainsKey("MoneySoft")) {
					player.MoneySoft = BigInteger.Parse(result.Data["MoneySoft"].Value);
				}
				if(result.Data.ContainsKey("MoneyHard")) {
					player.MoneyHard = BigInteger.Parse(result.Data["MoneyHard"].Value);
				}
				if(result.Data.ContainsKey("NoAds")) {
					player.NoAds = int.Parse(result.Data["NoAds"].Value);
				}
				if(result.Data.ContainsKey("Timers")) {
					player.Timers = JsonUtility.FromJson<PlayerTimers>(result.Data["Timers"].Value);
				}
				if(result.Data.ContainsKey("Missions")) {
					player.Missions = JsonUtility.FromJson<MissionsSave>(result.Data["Missions"].Value);
				}
				if(result.Data.ContainsKey("PlanetsSave")) {
					player.PlanetsSave = JsonUtility.FromJson<PlanetsSave>(result.Data["PlanetsSave"].Value);
				}
				player.DefaultData = false;
			}
			
			// Runs whether or not the server data was taken. Data whose GlobalVersion is below
			// PlayerData.GLOBAL_VERSION_VALUE is reset with DefaultStart.
			if(player.GlobalVersion < PlayerData.GLOBAL_VERSION_VALUE) {
				player.DefaultStart();
			}
			
			player.Initialized = true;
			player.Init();
			player.CallOnChanged();
			return true;
		}
		
		
		/// <summary>
		/// Serializes the whole Core.Player with Newtonsoft JSON into a file named save under
		/// persistentDataPath, overwriting the previous copy.
		/// </summary>
		public void SaveLocal() {
			string json = JsonConvert.SerializeObject(Core.Player);
			string path = Application.persistentDataPath + "/save";
			System.IO.File.WriteAllText(path, json);
		}

		/// <summary>
		/// If the file exists, a copy whose GlobalVersion is below PlayerData.GLOBAL_VERSION_VALUE
		/// is reset first and then copied into Core.Player. With no file, Core.Player itself gets
		/// DefaultStart.
		/// </summary>
		public void LoadLocal() {
			string path = Application.persistentDataPath + "/save";
			if(System.IO.File.Exists(path)) {
				string json = System.IO.File.ReadAllText(path);
				PlayerData data = JsonConvert.DeserializeObject<PlayerData>(json);
				
				if(data.GlobalVersion < PlayerData.GLOBAL_VERSION_VALUE) {
					data.DefaultStart();
				}
				Core.Player.CopyPlayerFrom(data);
			} else {
				Core.Player.DefaultStart();
			}
		}
	}
}
