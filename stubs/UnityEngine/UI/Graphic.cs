// Engine stand-in: UI graphics (Graphic, Text, Image, RawImage)
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		static Material defaultMaterial;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		public bool raycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material
		{
			get { return m_Material ?? (defaultMaterial = defaultMaterial ?? new Material(Shader.Find("UI/Default"))); }
			set { m_Material = value; }
		}
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetAllDirty() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { m_Color.a = alpha; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { m_Color = targetColor; }

		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
		public float preferredHeight { get { return fontSize * m_Text.Split('\n').Length * 1.2f; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public bool preserveAspect;
		[SerializeField] float m_FillAmount = 1f;

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
		public void SetNativeSize()
		{
			if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}
}

namespace UnityEngine
{
	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
