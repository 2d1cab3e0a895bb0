// Engine stand-in: Instantiate (deep clone of a hierarchy, references inside it remapped to the clones)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) { var asset = original.CloneAsset(); asset.name = original.name + "(Clone)"; return asset; }

			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			root.suspended = true;
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			if (parent != null) root.transform.SetParent(parent, worldStays);
			if (pos.HasValue) root.transform.position = pos.Value;
			if (rot.HasValue) root.transform.rotation = rot.Value;
			Placeholders.Fill(root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList());
			Engine.RaiseInstantiated(root);
			root.suspended = false;
			if (Engine.LiveFor(root)) Engine.Activate(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name);
			dst.suspended = true;
			dst.activeFlag = src.activeFlag;
			dst.tag = src.tag;
			map[src] = dst;
			foreach (var c in src.components)
			{
				Component d;
				if (c is Transform) { if (c.GetType() != typeof(Transform)) dst.AddComponent(c.GetType()); d = dst.transform; }
				else d = dst.AddRaw(c.GetType());
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (var child in src.transform.children)
			{
				var cc = CloneTree(child.gameObject, map, pairs);
				cc.transform.SetParent(dst.transform, false);
				cc.suspended = false;
			}
			return dst;
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			var ns = f.DeclaringType.Namespace ?? "";
			return ns.StartsWith("UnityEngine") || f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f)) yield return f;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(src.GetType()))
			{
				var v = f.GetValue(src);
				var mapped = Map(v, map);
				// A plain class instance is not deep-copied as in Unity: the clone keeps the
				// object its own field initializer made, or shares the original's instance when
				// that field is null; lists and arrays are new, but such elements in them are
				// still shared.
				if (!ReferenceEquals(mapped, v) || v == null || v is string || v is Object || v.GetType().IsValueType) f.SetValue(dst, mapped);
				else if (f.GetValue(dst) == null) f.SetValue(dst, v);
			}
			Engine.ComponentAdded(dst);
		}

		static object Map(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) copy.Add(Map(item, map));
				return copy;
			}
			if (v is Events.UnityEventBase e) return e.CloneMapped(x => Map(x, map));
			if (v is AnimationCurve curve) return new AnimationCurve(curve.keys);
			return v;
		}
	}
}
