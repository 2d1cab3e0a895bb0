// Engine stand-in: shader, material and renderer
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub, unlike Unity, where Find returns null when no
		/// shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
	}

	public class Renderer : Component
	{
		[System.NonSerialized] Material instance;
		public Material sharedMaterial;
		public bool enabled = true;

		/// <summary>The renderer's own copy of its shared material.</summary>
		public Material material
		{
			get
			{
				if (instance == null && sharedMaterial != null) instance = new Material(sharedMaterial);
				return instance;
			}
			set { instance = value; sharedMaterial = value; }
		}
	}

}
