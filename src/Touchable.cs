/*
 * Invisible graphic that accepts every raycast, catching touches over its rectangle without
 * drawing anything.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class Touchable : Graphic, ICanvasRaycastFilter
{
    public void OnEnable()
    {
        base.OnEnable();
        base.color = Color.clear;
    }

    public virtual bool IsInteractable()
    {
        return true;
    }

    public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return true;
    }
}
