// Device stand-in: Java bridge answers from a small table of the device calls the game makes; others log and answer defaults
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public string className { get; private set; }
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		protected T Answer<T>(string member, object[] args)
		{
			object result = null;
			if (typeof(T) == typeof(AndroidJavaObject)) result = new AndroidJavaObject(member == "currentActivity" ? "android.app.Activity" : className + "." + member);
			else if (member == "getString" && args.Length > 1 && (args[1] as string) == "android_id") result = SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
			else if (typeof(T) == typeof(string)) result = "";
			else Debug.Log("Device: " + className + "." + member + " answers default");
			return result == null ? default(T) : (T)result;
		}

		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
		/// <summary>
		/// Only logs: no Java method runs, where Unity would invoke it on the device; CallStatic
		/// below does the same.
		/// </summary>
		public void Call(string methodName, params object[] args) { Debug.Log("Device: " + className + "." + methodName + "()"); }
		public T Get<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Debug.Log("Device: " + className + "." + methodName + "()"); }
		/// <summary>
		/// Nothing to release in this stub; Unity's Dispose frees the Java object reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNIHelper
	{
		public static bool debug { get; set; }
	}
}
