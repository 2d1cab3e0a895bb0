// Engine stand-in: UI graphics (Graphic, Text, Image)
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		static Material defaultMaterial;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material
		{
			get { return m_Material ?? (defaultMaterial = defaultMaterial ?? new Material(Shader.Find("UI/Default"))); }
			set { m_Material = value; }
		}

		/// <summary>
		/// The body is empty here, while Unity's Graphic registers with its canvas and marks itself
		/// dirty.
		/// </summary>
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}
}
