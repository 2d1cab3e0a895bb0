/*
 * Gives this UI image a cropped copy of a source sprite, namely the part that lies under this rect
 * when the source is stretched across the parent rect. Awake caches both RectTransforms and
 * subscribes, so each non-null sprite assigned to sourceTexture rebuilds the displayed sprite from
 * the current layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[Serializable]
public class SpriteReactiveProperty : ReactiveProperty<Sprite>
{
}

public class ParentMask : MonoBehaviour
{
	public SpriteReactiveProperty sourceTexture = new SpriteReactiveProperty();
    RectTransform parentTransform;
    RectTransform myTransform;

    void Awake()
    {
        myTransform = GetComponent<RectTransform>();
        parentTransform = transform.parent.GetComponent<RectTransform>();
		var myImage = GetComponent<Image> ();

		sourceTexture
			.Where(t => t != null)
			.Subscribe(s => myImage.sprite = CreateSprite(s))
			.AddTo(this);
    }

	public Sprite CreateSprite(Sprite source)
	{
		Rect sourceDimensions = source.rect;
		float width = sourceDimensions.width;
		float height = sourceDimensions.height;
		int textureWidth = source.texture.width;
		int textureHeight = source.texture.height;

		// The crop size is this rect's share of the parent size, in source pixels; e.g. width 100
		// under parent 400 with a 512-pixel sprite gives 128.
		float blitWidth = ((myTransform.sizeDelta.x / parentTransform.sizeDelta.x) * width );
		float blitHeight = ((myTransform.sizeDelta.y / parentTransform.sizeDelta.y) * height);

		Rect panelMinMax = parentTransform.rect;
		Vector2 pivot = myTransform.pivot;
		// The left edge relative to the parent rect's minimum, as a fraction of parent width,
		// scaled to source pixels and offset by the sprite's own origin within its texture.
		float startX = sourceDimensions.x + (((myTransform.localPosition.x - panelMinMax.x - (pivot.x * blitWidth)) / panelMinMax.width) * width);
		float startY = sourceDimensions.y + (((myTransform.localPosition.y - parentTransform.rect.y - (pivot.y * blitHeight)) / panelMinMax.height) * height);

		// Clamps the origin into the texture and then shrinks the size so the rect passed to
		// Sprite.Create does not run past the texture edge.
		startX = Mathf.Max(0, Mathf.Min(startX, textureWidth));
		startY = Mathf.Max(0, Mathf.Min(startY, textureHeight));
		blitWidth = Mathf.Min(textureWidth - startX, blitWidth);
		blitHeight = Mathf.Min(textureHeight - startY, blitHeight);
		Rect uvSource = new Rect(startX, startY, blitWidth, blitHeight);
		return Sprite.Create(source.texture, uvSource, new Vector2(0.5f, 0.5f), 128);
	}
}
