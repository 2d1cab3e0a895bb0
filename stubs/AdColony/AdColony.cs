// Ad service stand-in: AdColony video ads; every configured zone has a video, which plays to its end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    static readonly HashSet<string> zones = new HashSet<string>();

    public static Action<bool> OnVideoFinished;

    public static void Configure(string appVersion, string appId, string[] zoneIds)
    {
        zones.UnionWith(zoneIds);
        Debug.Log("AdColony: configured app " + appId + " (" + appVersion + "), zones " + string.Join(",", zoneIds));
    }

    /// <summary>
    /// Any configured zone has a video at once and each shown video reports success, unlike the
    /// real service, where availability depends on loaded ads.
    /// </summary>
    public static bool IsVideoAvailable(string zoneId)
    {
        return zones.Contains(zoneId);
    }

    public static bool ShowVideoAd(string zoneId)
    {
        if (!IsVideoAvailable(zoneId)) return false;
        Debug.Log("AdColony: showing video of zone " + zoneId);
        AdFrames.Next(() => {
            Debug.Log("AdColony: video of zone " + zoneId + " finished");
            if (OnVideoFinished != null) OnVideoFinished(true);
        });
        return true;
    }
}
