using UnityEngine;

/// <summary>
/// A sound that can be played: one clip, or one of several.
/// </summary>
public abstract class Playable : MonoBehaviour
{
    public abstract void Play();
}
