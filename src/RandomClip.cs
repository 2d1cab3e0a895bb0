using UnityEngine;

/// <summary>
/// Plays one of its clips, picked at random each time.
/// </summary>
public class RandomClip : Playable
{
    public DynamicClip[] Clips;

    public override void Play()
    {
        Clips[Random.Range(0, Clips.Length)].Play();
    }
}
