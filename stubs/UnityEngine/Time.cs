// Engine stand-in: the game clock
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float seconds, bool frame)
		{
			time += seconds * timeScale;
			unscaledTime += seconds;
			if (!frame) return;
			frameCount++;
			// This stub does not cap it, while Unity limits deltaTime to Time.maximumDeltaTime.
			deltaTime = seconds * timeScale;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = 0f;
			frameCount = 0;
		}
	}
}
