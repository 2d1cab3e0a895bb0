// Achievements service stand-in: the local player is signed in; reported progress is kept and logged
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string userName { get; } string id { get; } }
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		void ReportProgress(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public string userName { get { return "Local Player"; } }
			public string id { get { return "local"; } }
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: local user signed in");
				callback?.Invoke(true);
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
		}

		static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }
		/// <summary>Progress reported so far, by achievement id.</summary>
		public static IReadOnlyDictionary<string, double> reportedProgress { get { return progress; } }

		public static IAchievement CreateAchievement() { return new Achievement(); }
		public static void ReportProgress(string achievementID, double percent, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok) progress[achievementID] = percent;
			Debug.Log("Social: achievement " + achievementID + " at " + percent + "%" + (ok ? "" : " not reported (not signed in)"));
			callback?.Invoke(ok);
		}
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback?.Invoke(progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray());
		}
		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements UI (" + string.Join(", ", progress.Select(p => p.Key + " " + p.Value + "%")) + ")");
		}
		/// <summary>Forgets all reported progress (what a debug reset asks the service).</summary>
		public static void ResetAllAchievements(Action<bool> callback)
		{
			progress.Clear();
			Debug.Log("Social: achievements reset");
			callback?.Invoke(true);
		}
	}
}
