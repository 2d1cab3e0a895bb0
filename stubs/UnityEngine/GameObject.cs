// Engine stand-in: scene object holding a Transform and components
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeFlag = true, isPrefab, dontDestroy, suspended;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			AddRaw(typeof(Transform));
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
		/// in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get { var p = transform.parent; return activeFlag && (p == null || p.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (value == activeFlag) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.components.OfType<T>());
			foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, found);
		}
		/// <summary>
		/// Inactive objects are searched as well, whereas Unity's GetComponentInParent without
		/// includeInactive skips objects that are not active.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in new[] { req.m_Type0, req.m_Type1 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(transform)) ReplaceTransform(type);
				return transform;
			}
			var c = AddRaw(type);
			Engine.ComponentAdded(c);
			return c;
		}

		internal Component AddRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		void ReplaceTransform(Type type)
		{
			var old = transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.go = this;
			t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
			t.parentT = old.parentT;
			if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
			t.children.AddRange(old.children);
			foreach (var child in t.children) child.parentT = t;
			components[0] = t;
			old.destroyed = true;
		}

		/// <summary>An active object by name, or by path from a root ("a/b/c", "/root").</summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			var path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeSelf))
			{
				GameObject hit;
				if (slash >= 0)
				{
					var t = root.name == path.Substring(0, slash) ? root.transform.Find(path.Substring(slash + 1)) : null;
					hit = t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
				}
				else hit = rooted ? (root.name == path ? root : null) : FindActive(root, path);
				if (hit != null) return hit;
			}
			return null;
		}
		static GameObject FindActive(GameObject go, string name)
		{
			if (!go.activeSelf) return null;
			if (go.name == name) return go;
			foreach (var child in go.transform.children)
			{
				var hit = FindActive(child.gameObject, name);
				if (hit != null) return hit;
			}
			return null;
		}

		/// <summary>
		/// A name that no component implements is skipped silently, and inactive objects still get
		/// the message, whereas Unity's default RequireReceiver option logs an error and Unity
		/// sends no messages to inactive objects.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in components.OfType<MonoBehaviour>().ToList())
				Engine.CallByName(c, methodName, value);
		}
	}
}
