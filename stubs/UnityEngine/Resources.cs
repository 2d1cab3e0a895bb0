// Engine stand-in: Resources (prefabs registered by the host, text assets from the game data folder)
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			GameObject prefab;
			if (Engine.prefabs.TryGetValue(path, out prefab)) return prefab;
			var full = Path.Combine(Folder, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
			return file == null ? null : new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path));
		}

		public static Object Load(string path, Type type)
		{
			var o = Load(path);
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (o is TextAsset t && (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite)))
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(t.bytes);
				tex.name = t.name;
				if (type != typeof(Sprite)) return tex;
				return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			return type.IsInstanceOfType(o) ? o : null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// Nothing is unloaded here and the operation is already done, while Unity frees unused
		/// assets asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}
