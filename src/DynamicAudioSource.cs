using FGAudio.Zenject;
using UnityEngine;
using Zenject;

/// <summary>
/// An audio source of its own, so its pitch and volume can be changed, playing one clip loaded
/// by name, heard while sounds are on.
/// </summary>
public class DynamicAudioSource : MonoBehaviour
{
    [Inject] AudioService audioService;

    public AudioSource source;
    public string ClipName;

    public void Play()
    {
        audioService.Play(source, ClipName);
    }
}
