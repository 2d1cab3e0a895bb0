// Engine stand-in: host-facing API (scene start, frame loop, clock, pause, prefabs, device settings)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>Set by the host: builds the named scene (Application.LoadLevel asks it).</summary>
		public static Action<string> LoadScene;
		/// <summary>Raised each frame after pending Starts, before Update.</summary>
		public static event Action FrameStarted;
		/// <summary>Raised after OnApplicationPause was sent to the components.</summary>
		public static event Action<bool> ApplicationPaused;
		/// <summary>Raised when Instantiate has built a clone, before the clone's Awake/OnEnable.</summary>
		public static event Action<GameObject> Instantiated;

		public static string PersistentDataPath;
		public static SystemLanguage SystemLanguage = MachineLanguage();
		internal const string Version = "1.0", BundleIdentifier = "com.example.farm";
		internal const int ScreenWidth = 1080, ScreenHeight = 1920;
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static void SetRandomSeed(int seed) { Random.InitState(seed); }
		/// <summary>The key is released during the next frame.</summary>
		public static void KeyUp(KeyCode key) { keysUp.Add(key); }

		/// <summary>Root objects of the scene (DontDestroyOnLoad ones too; prefabs not).</summary>
		public static IEnumerable<GameObject> Objects { get { return SceneObjects().Where(g => g.transform.parent == null).ToList(); } }
		/// <summary>The texts of the boxes that the last frame's OnGUI drew.</summary>
		public static IEnumerable<string> GUIBoxes { get { return GUI.boxes.ToList(); } }
		/// <summary>Every component of every scene object, active or not.</summary>
		public static IEnumerable<Component> AllComponents { get { return SceneObjects().SelectMany(g => g.components).ToList(); } }

		/// <summary>Makes the object a prefab (an asset: no lifecycle, not in the scene); Resources.Load(path) returns it. Register before StartScene.</summary>
		public static void RegisterPrefab(string resourcePath, GameObject prefab)
		{
			prefab.isPrefab = true;
			if (resourcePath != null) prefabs[resourcePath] = prefab;
		}

		/// <summary>Fills blank placeholders, then runs Awake/OnEnable of the scene's active components by execution order; Start runs before the next Update.</summary>
		public static void StartScene()
		{
			Placeholders.Fill(SceneObjects().ToList());
			live = true;
			var wake = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (var mb in Ordered(wake)) Wake(mb);
		}

		/// <summary>One frame: clock, Starts, FrameStarted, Update, Invokes, coroutines, LateUpdate, OnGUI, end of frame, Destroy, scene load.</summary>
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime, true);
			RunStarts();
			FrameStarted?.Invoke();
			CallAll("Update");
			RunInvokes();
			StepCoroutines(false);
			CallAll("LateUpdate");
			GUI.boxes.Clear();
			CallAll("OnGUI");
			StepCoroutines(true);
			ProcessDestroy();
			keysUp.Clear();
			if (pendingLevel != null && pendingLevelOp.allowSceneActivation) DoLoadLevel();
		}

		/// <summary>Moves the clock without running frames (time passing while paused).</summary>
		public static void AdvanceClock(float seconds) { Time.Advance(seconds, false); }

		public static void Pause(bool paused)
		{
			foreach (var mb in behaviours.ToList())
				if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy && LiveFor(mb.go))
					Call(mb, "OnApplicationPause", paused);
			ApplicationPaused?.Invoke(paused);
		}

		/// <summary>Sends OnApplicationQuit to the components (the app is closing).</summary>
		public static void Quit()
		{
			foreach (var mb in behaviours.ToList())
				if (mb.awoken && !mb.destroyed && LiveFor(mb.go)) Call(mb, "OnApplicationQuit");
		}

		/// <summary>Starts a coroutine owned by no object.</summary>
		public static Coroutine StartCoroutine(IEnumerator routine) { return RunCoroutine(routine, null); }

		/// <summary>Blocks until every WWW request in flight has completed (or the timeout passed).</summary>
		public static bool WaitForRequests(int timeoutMs = 10000) { return WWW.WaitAll(timeoutMs); }

		/// <summary>Forgets every object (no callbacks), prefab, coroutine, Instantiated handler, the clock; device settings back to defaults.</summary>
		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			foreach (var p in prefabs.Values) p.destroyed = true;
			objects.Clear(); behaviours.Clear(); pendingStart.Clear(); toDestroy.Clear(); coroutines.Clear(); invokes.Clear();
			prefabs.Clear();
			Instantiated = null;
			callLists.Clear();
			live = false;
			pendingLevel = null;
			Time.Reset();
			SystemLanguage = MachineLanguage();
			keysUp.Clear();
			Time.timeScale = 1f;
			AudioListener.pause = false;
			Social.Reset();
		}

		/// <summary>The device's language: the machine's locale (LC_ALL / LANG), Unknown when it names none.</summary>
		static SystemLanguage MachineLanguage()
		{
			SystemLanguage language;
			return Enum.TryParse(new CultureInfo(CultureInfo.CurrentCulture.TwoLetterISOLanguageName).EnglishName, out language) ? language : SystemLanguage.Unknown;
		}

		internal static void RaiseInstantiated(GameObject clone) { Instantiated?.Invoke(clone); }
	}
}
