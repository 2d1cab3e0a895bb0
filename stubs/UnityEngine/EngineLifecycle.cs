// Engine stand-in: component lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), Destroy and scene loading
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
		static readonly Dictionary<string, List<KeyValuePair<MonoBehaviour, Action>>> callLists = new Dictionary<string, List<KeyValuePair<MonoBehaviour, Action>>>();
		static bool live;
		static string pendingLevel;
		static AsyncOperation pendingLevelOp;

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isPrefab); }
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static bool LiveFor(GameObject go)
		{
			if (!live || go.destroyed) return false;
			for (var t = go.transform; t != null; t = t.parentT)
				if (t.go.suspended || t.go.isPrefab) return false;
			return true;
		}

		static int Order(MonoBehaviour mb)
		{
			int order;
			if (orders.TryGetValue(mb.GetType(), out order)) return order;
			var a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(mb.GetType(), typeof(DefaultExecutionOrder), true);
			return orders[mb.GetType()] = a == null ? 0 : a.order;
		}
		static IEnumerable<MonoBehaviour> Ordered(IEnumerable<MonoBehaviour> list) { return list.OrderBy(Order).ToList(); }
		static List<MonoBehaviour> Hierarchy(GameObject go) { return go.GetComponentsInChildren<MonoBehaviour>(true).ToList(); }

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethod);
			return methods[key] = m;
		}

		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			var m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
		internal static object CallByName(MonoBehaviour mb, string name, object value)
		{
			if (value != null && FindMethod(mb.GetType(), name, 1) != null) return Call(mb, name, value);
			return Call(mb, name);
		}

		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			callLists.Clear();
			if (LiveFor(mb.go) && mb.go.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.go.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.destroyed || !mb.go.activeInHierarchy || !mb.enabled || mb.enabledState) return;
			mb.enabledState = true;
			Call(mb, "OnEnable");
			if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
		}
		static void Sleep(MonoBehaviour mb)
		{
			if (!mb.enabledState) return;
			mb.enabledState = false;
			Call(mb, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (!LiveFor(go)) return;
			var list = Hierarchy(go);
			if (nowActive) { foreach (var mb in Ordered(list)) Wake(mb); return; }
			foreach (var mb in list) Sleep(mb);
			StopCoroutines(c => c.owner != null && list.Contains(c.owner));
		}
		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!LiveFor(mb.go) || !mb.awoken || !mb.go.activeInHierarchy) return;
			if (mb.enabled) Wake(mb); else Sleep(mb);
		}
		internal static void Activate(GameObject root) { if (root.activeInHierarchy) ActiveChanged(root, true); }

		static void RunStarts()
		{
			var batch = Ordered(pendingStart.ToList());
			pendingStart.Clear();
			foreach (var mb in batch)
			{
				mb.startQueued = false;
				if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				var routine = Call(mb, "Start") as System.Collections.IEnumerator;
				if (routine != null) RunCoroutine(routine, mb);
			}
		}

		static void CallAll(string name)
		{
			List<KeyValuePair<MonoBehaviour, Action>> list;
			if (!callLists.TryGetValue(name, out list))
				callLists[name] = list = Ordered(behaviours.Where(b => FindMethod(b.GetType(), name, 0) != null))
					.Select(b => new KeyValuePair<MonoBehaviour, Action>(b, (Action)FindMethod(b.GetType(), name, 0).CreateDelegate(typeof(Action), b))).ToList();
			foreach (var p in list.ToArray())
			{
				var mb = p.Key;
				if (!mb.started || mb.destroyed || !mb.isActiveAndEnabled || !LiveFor(mb.go)) continue;
				try { p.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void MarkDestroy(Object obj, float delay)
		{
			if (obj == null) return;
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		/// <summary>
		/// Delayed destroys run only at the very end of the frame, after OnGUI and end-of-frame
		/// coroutines, whereas Unity documents them as done before rendering.
		/// </summary>
		static void ProcessDestroy()
		{
			var due = toDestroy.Where(p => p.Value <= Time.time).ToList();
			toDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			var go = obj as GameObject;
			var comp = obj as Component;
			if (go == null && comp == null) { obj.destroyed = true; return; }
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			var mbs = go != null ? Hierarchy(go) : comp is MonoBehaviour m ? new List<MonoBehaviour> { m } : new List<MonoBehaviour>();
			if (LiveFor(comp != null ? comp.go : go))
			{
				foreach (var mb in mbs) Sleep(mb);
				foreach (var mb in mbs) if (mb.awoken) Call(mb, "OnDestroy");
			}
			StopCoroutines(c => c.owner != null && mbs.Contains(c.owner));
			invokes.RemoveAll(i => mbs.Contains(i.owner));
			if (comp != null)
			{
				comp.go.components.Remove(comp);
				comp.destroyed = true;
			}
			else
			{
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				go.transform.parentT = null;
				foreach (var t in go.GetComponentsInChildren<Transform>(true))
				{
					t.go.destroyed = true;
					foreach (var c in t.go.components) c.destroyed = true;
				}
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			callLists.Clear();
			pendingStart.RemoveAll(b => b.destroyed);
		}

		internal static AsyncOperation RequestLevel(string name)
		{
			pendingLevel = name;
			pendingLevelOp = new AsyncOperation { progress = 0.9f };
			return pendingLevelOp;
		}
		static void DoLoadLevel()
		{
			string name = pendingLevel;
			var op = pendingLevelOp;
			pendingLevel = null;
			foreach (var root in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(root);
			toDestroy.RemoveAll(p => p.Key == null);
			live = false;
			if (LoadScene == null) Debug.LogError("No scene loader for level '" + name + "'");
			else LoadScene(name);
			if (!live) StartScene();
			op.progress = 1f;
			op.isDone = true;
		}
	}
}
