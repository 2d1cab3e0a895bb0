using UnityEngine;

namespace FGAudio.Zenject
{
    /// <summary>
    /// Finds a sound clip by its name.
    /// </summary>
    public interface AudioLoader
    {
        AudioClip Load(string clipName);
    }
}
