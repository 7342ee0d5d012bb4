// Stand-in for the PlayFab client SDK and its server: login with the device id succeeds, user data is kept between runs in a
// file per PlayFab id, in a folder beside persistentDataPath (persistentDataPath + "-PlayFab") or in the one the environment
// variable PLAYFAB_DATA_PATH names, the time is this machine's UTC clock, and every answer arrives on a later frame, as the
// real SDK's do.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private static string playFabId;

        private static string userDataFile
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PLAYFAB_DATA_PATH");
                if (string.IsNullOrEmpty(folder)) folder = Application.persistentDataPath + "-PlayFab";
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, playFabId + ".json");
            }
        }

        private static Dictionary<string, string> userData =>
            File.Exists(userDataFile) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(userDataFile)) : new Dictionary<string, string>();

        public static bool IsClientLoggedIn() => playFabId != null;

        /// <summary>
        /// Login always succeeds here and uses the device id as the PlayFab id, whatever
        /// CreateAccount says, and no call in this stub ever uses errorCallback. The real service
        /// reports failures there, for instance a login to an unknown account with CreateAccount
        /// false.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Engine.NextFrame(() =>
            {
                playFabId = request.AndroidDeviceId;
                resultCallback(new LoginResult { PlayFabId = playFabId });
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var data = userData;
            foreach (var pair in request.Data) data[pair.Key] = pair.Value;
            File.WriteAllText(userDataFile, JsonConvert.SerializeObject(data));
            Engine.NextFrame(() => resultCallback(new UpdateUserDataResult()));
        }

        /// <summary>
        /// Keys and PlayFabId are ignored and every stored key comes back, whereas the real
        /// GetUserData returns only the listed keys, for the named player when one is given.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var data = new Dictionary<string, UserDataRecord>();
            foreach (var pair in userData) data[pair.Key] = new UserDataRecord { Value = pair.Value };
            Engine.NextFrame(() => resultCallback(new GetUserDataResult { Data = data }));
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Engine.NextFrame(() => resultCallback(new GetTimeResult { Time = DateTime.UtcNow }));
        }
    }

    public class PlayFabError
    {
        public string ErrorMessage;
        public string GenerateErrorReport() => ErrorMessage;
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest
    {
        public bool? CreateAccount;
        public string AndroidDeviceId;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class GetTimeRequest
    {
    }

    public class GetTimeResult
    {
        public DateTime Time;
    }
}
