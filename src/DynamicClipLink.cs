using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clips an animated object plays from its animation states (AnimatorPlayDynamicClip), found
/// by their names.
/// </summary>
public class DynamicClipLink : MonoBehaviour
{
    public List<DynamicClip> clips = new List<DynamicClip>();
}
