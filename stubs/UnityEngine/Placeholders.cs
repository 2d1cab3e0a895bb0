// Engine stand-in: blank placeholders for engine-typed serialized fields nothing wired (missing art)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Fills null fields declared by game scripts, skipping Inject fields. Arrays and lists become
	/// empty, events become new ones, and engine types become blanks such as child objects or 4x4
	/// textures. In Unity, an unassigned object reference stays null.
	/// </summary>
	static class Placeholders
	{
		static bool IsEngineType(Type t) { return (t.Namespace ?? "").StartsWith("UnityEngine"); }

		internal static void Fill(List<GameObject> objects)
		{
			foreach (var go in objects)
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					if (IsEngineType(mb.GetType())) continue;
					foreach (var f in Cloner.Fields(mb.GetType()))
						if (!IsEngineType(f.DeclaringType) && f.GetValue(mb) == null && !f.GetCustomAttributes(true).Any(a => a.GetType().Name == "InjectAttribute"))
						{
							var v = Blank(f.FieldType, f.Name, mb.go);
							if (v != null) f.SetValue(mb, v);
						}
				}
		}

		static object Blank(Type t, string name, GameObject owner)
		{
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t, true);
			if (!IsEngineType(t) || t.IsAbstract) return null;
			if (t == typeof(GameObject)) return Child(name, owner);
			if (typeof(Component).IsAssignableFrom(t)) return Child(name, owner).AddComponent(t);
			if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(4, 4);
			if (t == typeof(Material)) return new Material(Shader.Find("UI/Default"));
			if (t == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
			if (t == typeof(AnimationCurve)) return new AnimationCurve();
			return null;
		}

		static GameObject Child(string name, GameObject owner)
		{
			var go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			return go;
		}
	}
}
