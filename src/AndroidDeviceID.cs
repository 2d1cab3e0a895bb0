/*
 * Reads the Android ID through JNI: it gets the current Unity activity's content resolver and
 * passes it to Settings.Secure.getString.
 */
using UnityEngine;

public class AndroidDeviceID{
	public static string GetID()
	{
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
		return secure.CallStatic<string> ("getString", contResolver, "android_id");
	}
}
