// Analytics service stand-in: AppsFlyer; each tracked event is recorded in AppsFlyer.Events and logged.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<string> Events = new List<string>();
    static string AppId;

    public static void setAppsFlyerKey(string devKey) { }

    public static void setAppID(string appId) { AppId = appId; }

    public static void trackAppLaunch()
    {
        Events.Add("AppLaunch");
        Debug.Log("AppsFlyer: app launch of " + AppId);
    }
}
