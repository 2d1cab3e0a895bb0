using FGAudio.Zenject;
using UnityEngine;
using Zenject;

/// <summary>
/// A sound effect named by its clip, loaded when first played, heard while sounds are on.
/// </summary>
public class DynamicClip : Playable
{
    [Inject] AudioService audioService;

    public string ClipName;

    public override void Play()
    {
        audioService.PlaySound(ClipName);
    }
}
