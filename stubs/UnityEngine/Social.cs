// Achievements service stand-in: the local player signs in; the achievements UI and a reset are logged
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			/// <summary>
			/// Always succeeds without any platform, unlike Unity, where the active social
			/// platform's sign-in decides the outcome and can fail.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: local user signed in");
				callback?.Invoke(true);
			}
		}

		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }
		/// <summary>How often the achievements UI was shown.</summary>
		public static int achievementsUIShown { get; private set; }

		internal static void Reset() { user.authenticated = false; achievementsUIShown = 0; }

		public static void ShowAchievementsUI()
		{
			achievementsUIShown++;
			Debug.Log("Social: achievements UI shown");
		}
		public static void ResetAllAchievements(Action<bool> callback)
		{
			bool ok = user.authenticated;
			Debug.Log("Social: achievements reset " + (ok ? "done" : "refused (not signed in)"));
			callback?.Invoke(ok);
		}
	}
}
