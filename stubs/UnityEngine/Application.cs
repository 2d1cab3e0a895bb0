// Engine stand-in: application facts and services (paths, reachability, language, URLs, levels, log events)
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		public static string persistentDataPath
		{
			get
			{
				var path = Engine.PersistentDataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// Fixed value, whatever the host's connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string version { get { return Engine.Version; } }
		public static string bundleIdentifier { get { return Engine.BundleIdentifier; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return Engine.SystemLanguage; } }
		/// <summary>
		/// Unity reports true for an unaltered build; this stub always reports false.
		/// </summary>
		public static bool genuine { get { return false; } }
		public static bool genuineCheckAvailable { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only logs: no browser opens.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(name); }
		/// <summary>
		/// Only logs: the process keeps running, unlike Unity's Quit.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}
	}
}
