using UniRx;
using UnityEngine;
using Zenject;

namespace FGAudio.Zenject
{
    /// <summary>
    /// Plays the game's sounds, while the player has sounds on, and its music, while music is on.
    /// </summary>
    public class AudioService
    {
        public const string MusicClip = "Music";

        [Inject] AudioLoader loader;
        [Inject] BaseData data;
        [Inject(Id = "Root")] GameObject root;

        AudioSource m_effects;
        AudioSource m_music;

        [Inject]
        void Init()
        {
            GameObject audio = new GameObject("Audio");
            audio.transform.SetParent(root.transform, false);
            m_effects = audio.AddComponent<AudioSource>();
            m_music = audio.AddComponent<AudioSource>();
            m_music.loop = true;

            data.MusicOn.Subscribe(on => {
                if (on) {
                    m_music.clip = loader.Load(MusicClip);
                    m_music.Play();
                } else {
                    m_music.Stop();
                }
            }).AddTo(root);
        }

        public void PlaySound(string clipName)
        {
            if (data.SoundsOn.Value) {
                m_effects.PlayOneShot(loader.Load(clipName));
            }
        }

        public void Play(AudioSource source, string clipName)
        {
            if (data.SoundsOn.Value) {
                source.clip = loader.Load(clipName);
                source.Play();
            }
        }
    }
}
