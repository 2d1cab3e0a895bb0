// Engine stand-in: key input read from what the host set on Engine
namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
	}
}
