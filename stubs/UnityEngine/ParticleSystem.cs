// Engine stand-in: particle system (counts what it emits) and its renderer
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer { }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		[System.NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		public int particleCount { get; private set; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			playing = true;
			if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Play(false);
		}
		public void Stop() { playing = false; }
		/// <summary>
		/// The count only grows here, while Unity's count falls as particles expire.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
	}
}
