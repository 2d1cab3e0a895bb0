/*
 * Fills a notification with text and plays a sound. The clip passed in is used if given, otherwise
 * Clips if it is set, otherwise Clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationItemPlant : MonoBehaviour
{
    public Text NotificationText;
    public Transform PlotImgNode;
    public DynamicClip Clip;
    public RandomClip Clips;

    public void SetupNotification(string text, Playable clip = null, GameObject plotImg = null)
    {
        NotificationText.text = text;
        (clip != null ? clip : Clips ? (Playable) Clips : Clip).Play();
        
        // Passing false keeps the image's local placement under PlotImgNode instead of its world
        // position.
        if (plotImg != null)
            plotImg.transform.SetParent(PlotImgNode, false);
    }
}
