// The device's part: starts the scene, runs frames on the game clock and delivers the player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
	/// <summary>Game seconds per frame.</summary>
	public static float FrameSeconds = 0.1f;
	public static bool Paused { get; private set; }
	public static bool Quit { get; private set; }

	/// <summary>Lets Application.LoadLevel rebuild the scene, builds Main and starts it.</summary>
	public static void Start()
	{
		Paused = Quit = false;
		Engine.LoadScene = name => MainScene.Build();
		MainScene.Build();
	}

	/// <summary>Runs one command line; false once the app quit.</summary>
	public static bool Run(string line)
	{
		var words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return !Quit;
		switch (words[0])
		{
			case "tap":
				if (words.Length < 3 || !words[2].Contains('.')) Console.WriteLine("usage: tap <object path> <Component>.<Method> [argument]");
				else Tap(words[1], words[2], words.Length > 3 ? words[3] : null);
				break;
			case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
			case "pause": if (!Paused) { Paused = true; Engine.Pause(true); } break;
			case "resume": if (Paused) { Paused = false; Engine.Pause(false); } break;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Engine.KeyUp(key); Wait(FrameSeconds);
				break;
			case "touch":
			case "untouch":
				InputManager.instance.touches.Clear();
				if (words[0] == "touch") InputManager.instance.touches.Add(new NativeTouch(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				Wait(FrameSeconds);
				break;
			case "hold": Hold(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
			case "screen": foreach (var l in Screen()) Console.WriteLine(l); break;
			case "quit":
				if (!Paused) { Paused = true; Engine.Pause(true); }
				Engine.WaitForRequests();
				Engine.Quit();
				Application.Quit();
				Quit = true;
				break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
		return !Quit;
	}

	/// <summary>Game time passes: frames run, or while paused only the clock moves.</summary>
	public static void Wait(float seconds)
	{
		if (Paused) { Engine.WaitForRequests(); Engine.AdvanceClock(seconds); return; }
		// Each frame comes once the network requests in flight have answered, so what arrives does not race the clock.
		for (int i = (int)Math.Round(seconds / FrameSeconds); i > 0; i--) { Engine.WaitForRequests(); Engine.Frame(FrameSeconds); }
	}

	/// <summary>Every active Text and InputField with its object path, and what GUI.Box shows: what the player sees.</summary>
	public static List<string> Screen()
	{
		return Engine.AllComponents.Where(c => (c is Text || c is InputField) && c.gameObject.activeInHierarchy)
			.Select(c => PathOf(c.transform) + ": " + (c is Text t ? t.text : ((InputField)c).text)).Concat(Engine.GUIBoxes.Select(b => "GUI.Box: " + b)).ToList();
	}

	public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	/// <summary>
	/// The object at a path of names from a root; a segment may also be "name[i]" (the i-th child of that
	/// name), a child's index, or a plot's crop name.
	/// </summary>
	public static GameObject Find(string path)
	{
		IEnumerable<Transform> level = Engine.Objects.Select(g => g.transform);
		Transform hit = null;
		foreach (var seg in path.Split('/'))
		{
			var kids = level.ToList();
			int n = 0, br = seg.IndexOf('[');
			if (br > 0) n = int.Parse(seg.Substring(br + 1).TrimEnd(']'));
			var name = br > 0 ? seg.Substring(0, br) : seg;
			hit = kids.Where(k => k.name == name).Skip(n).FirstOrDefault()
				?? (int.TryParse(seg, out n) && n < kids.Count ? kids[n] : null)
				?? kids.FirstOrDefault(k => k.GetComponent<PlotManager>()?.Data?.Name == seg);
			if (hit == null) return null;
			level = hit.Cast<Transform>();
		}
		return hit?.gameObject;
	}

	/// <summary>The player taps the button that calls Component.Method on the object (visible objects only).</summary>
	public static void Tap(string path, string handler, string argument)
	{
		var go = Find(path);
		var dot = handler.LastIndexOf('.');
		if (go == null) { Console.WriteLine("tap: no object " + path); return; }
		if (!go.activeInHierarchy) { Console.WriteLine("tap: " + path + " is not shown"); return; }
		var comp = go.GetComponents<Component>().FirstOrDefault(c => IsA(c.GetType(), handler.Substring(0, dot)));
		if (comp == null) { Console.WriteLine("tap: no " + handler.Substring(0, dot) + " on " + path); return; }
		var name = handler.Substring(dot + 1);
		var method = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.Where(m => m.Name == name && m.GetParameters().Length >= (argument == null ? 0 : 1))
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null) { Console.WriteLine("tap: no method " + handler); return; }
		var ps = method.GetParameters();
		var args = ps.Select((p, i) => i == 0 && argument != null ? Convert(argument, p.ParameterType)
			: p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
		try { method.Invoke(comp, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	/// <summary>The player presses the object down, holds it while game time passes and lets go: pointer down and up reach every handler on it.</summary>
	public static void Hold(string path, float seconds)
	{
		var go = Find(path);
		if (go == null || !go.activeInHierarchy) { Console.WriteLine("hold: " + path + " is not shown"); return; }
		foreach (var h in go.GetComponents<Component>().OfType<IPointerDownHandler>().ToList()) h.OnPointerDown(new PointerEventData(EventSystem.current));
		Wait(seconds);
		foreach (var h in go.GetComponents<Component>().OfType<IPointerUpHandler>().ToList()) h.OnPointerUp(new PointerEventData(EventSystem.current));
	}

	static bool IsA(Type t, string name)
	{
		for (; t != null; t = t.BaseType) if (t.Name == name) return true;
		return false;
	}

	static object Convert(string value, Type type)
	{
		if (type == typeof(string)) return value;
		if (type == typeof(GameObject)) return Find(value);
		if (typeof(Component).IsAssignableFrom(type)) return Find(value)?.GetComponent(type);
		if (type.IsEnum) return Enum.Parse(type, value, true);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}
}
