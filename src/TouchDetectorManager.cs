/*
 * Invisible graphic that reports each raycast test over it on the injected TouchDetector's stream.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TouchDetectorManager : Graphic, ICanvasRaycastFilter
{
    [Inject]
    TouchDetector touchDetector;

    public void OnEnable()
    {
        base.OnEnable();
        base.color = Color.clear;
    }

    public virtual bool IsInteractable()
    {
        return true;
    }

    /// <summary>
    /// Returning false keeps this graphic from blocking, so elements beneath still receive the
    /// touch.
    /// </summary>
    public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        if (this.touchDetector != null)
        {
            this.touchDetector.ScreenTouched.OnNext(true);
        }
        return false;
    }
}
