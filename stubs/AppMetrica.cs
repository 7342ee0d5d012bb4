// Stand-in for the AppMetrica analytics SDK: it keeps and logs the user profile id and each event reported.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class AppMetrica
{
    public static readonly AppMetrica Instance = new AppMetrica();

    public string UserProfileID { get; private set; }
    public readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

    public void SetUserProfileID(string userProfileID)
    {
        UserProfileID = userProfileID;
        Debug.Log("AppMetrica profile " + userProfileID);
    }

    public void ReportEvent(string message, IDictionary<string, object> parameters)
    {
        Events.Add(new KeyValuePair<string, IDictionary<string, object>>(message, parameters));
        Debug.Log("AppMetrica event " + message + " " + JsonConvert.SerializeObject(parameters));
    }
}
