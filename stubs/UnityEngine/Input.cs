// Engine stand-in: input read from what the host set on Engine (touches, keys)
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319
	}

	public static class Input
	{
		public static int touchCount { get { return Engine.Touches.Count; } }
		public static Touch[] touches { get { return Engine.Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return Engine.Touches[index]; }
		public static bool touchPressureSupported { get { return true; } }

		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
		public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key); }
	}
}
