// Stand-in for the PlayFab client SDK and its server: login with the device id succeeds, user data is kept in memory for the run,
// the time is this machine's UTC clock, and every answer arrives on a later frame, as the real SDK's do.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private static readonly Dictionary<string, UserDataRecord> userData = new Dictionary<string, UserDataRecord>();
        private static string playFabId;

        public static bool IsClientLoggedIn() => playFabId != null;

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
            foreach (var pair in request.Data) userData[pair.Key] = new UserDataRecord { Value = pair.Value };
            Engine.NextFrame(() => resultCallback(new UpdateUserDataResult()));
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var data = new Dictionary<string, UserDataRecord>(userData);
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
