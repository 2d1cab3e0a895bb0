// Ad service stand-in: AppLovin; once the SDK is initialized ads are ready, and its events reach the listener object on the next frame.
using UnityEngine;

public static class AppLovin
{
    static bool initialized;
    static string listener;

    public static void InitializeSdk()
    {
        initialized = true;
        Debug.Log("AppLovin: SDK initialized");
    }

    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

    public static void LoadRewardedInterstitial() { Send("LOADEDREWARDED"); }

    public static bool IsIncentInterstitialReady() { return initialized; }

    public static void ShowRewardedInterstitial()
    {
        Send("DISPLAYEDREWARDED", "VIDEOBEGAN", "VIDEOSTOPPED", "REWARDAPPROVEDINFO", "HIDDENREWARDED");
    }

    /// The events go to the listener object's onAppLovinEventReceived(string), as the SDK sends them.
    static void Send(params string[] events)
    {
        AdFrames.Next(() => {
            var target = listener == null ? null : GameObject.Find(listener);
            foreach (var ev in events) {
                Debug.Log("AppLovin: " + ev);
                if (target != null) target.SendMessage("onAppLovinEventReceived", ev);
            }
        });
    }
}
