using UnityEngine;

/// <summary>
/// Renders an object put in front of this object's camera into a new texture, as the crop cards
/// are turned into images.
/// </summary>
public class RenderToTexture : MonoBehaviour
{
    public Camera RenderCamera;
    public int Width = 512;
    public int Height = 512;

    public Texture2D Render(GameObject target)
    {
        target.transform.SetParent(transform, false);
        RenderCamera.Render();
        Texture2D texture = new Texture2D(Width, Height);
        texture.ReadPixels(new Rect(0, 0, Width, Height), 0, 0);
        texture.Apply();
        return texture;
    }
}
