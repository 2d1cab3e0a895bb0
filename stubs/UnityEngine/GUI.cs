// Engine stand-in: immediate-mode GUI (no screen here: the boxes of the last OnGUI pass are kept as text, no button is pressed)
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;

		internal static readonly System.Collections.Generic.List<string> boxes = new System.Collections.Generic.List<string>();

		public static void Box(Rect position, string text) { boxes.Add(text); }
	}
}
