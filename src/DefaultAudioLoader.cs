/*
 * Loads audio clips by name from the "Audio/" resources folder and remembers each result, so each
 * name goes to Resources only once per loader.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FGAudio.Zenject
{
    /// <summary>
    /// Loads clips from the game's resources, under Folder, once each.
    /// </summary>
    public class DefaultAudioLoader : MonoBehaviour, AudioLoader
    {
        const string Folder = "Audio/";

        Dictionary<string, AudioClip> m_loaded = new Dictionary<string, AudioClip>();

        public AudioClip Load(string clipName)
        {
            AudioClip clip;
            if (!m_loaded.TryGetValue(clipName, out clip)) {
                clip = Resources.Load(Folder + clipName) as AudioClip;
                // A name with no clip also stores null, so later calls return null without trying
                // to load again.
                m_loaded[clipName] = clip;
            }
            return clip;
        }
    }
}
