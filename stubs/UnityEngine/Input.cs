// Engine stand-in: input read from what the host set on Engine (touches, keys)
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, D = 100, S = 115, W = 119, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		public static int touchCount { get { return Engine.Touches.Count; } }
		public static Touch[] touches { get { return Engine.Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return Engine.Touches[index]; }
		public static bool touchPressureSupported { get { return true; } }
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
		public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && Engine.Touches.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.Touches.Any(t => t.phase == TouchPhase.Began); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.Touches.Any(t => t.phase == TouchPhase.Ended); }
		public static Vector3 mousePosition { get { return Engine.Touches.Count > 0 ? (Vector3)Engine.Touches[0].position : Vector3.zero; } }
	}
}
