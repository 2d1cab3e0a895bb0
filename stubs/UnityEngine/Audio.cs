// Engine stand-in: audio clips, sources and the listener (playback is timed on the game clock; no sound)
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// channels and stream are ignored, and the clip holds no sample data.
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;

		public bool isPlaying
		{
			get
			{
				if (!playing || AudioListener.pause) return false;
				if (loop || clip == null) return playing && clip != null;
				return Time.unscaledTime - startedAt < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
			}
		}

		public void Play() { playing = true; startedAt = Time.unscaledTime; }
		public void Stop() { playing = false; }
		/// <summary>
		/// Same as Stop: the play position is not kept, unlike Unity's Pause.
		/// </summary>
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip shot) { PlayOneShot(shot, 1f); }
		/// <summary>No sound device here: the shot is not heard.</summary>
		public void PlayOneShot(AudioClip shot, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}
}
