/*
 * Spawns a burst of 25 collect particles near a fixed point, replaying the event sound at a rising
 * pitch each time.
 */
using System;
using UnityEngine;
using System.Collections;
using Zenject;


public class HarvestEndAnimation : MonoBehaviour {
	[Inject]
	protected readonly GameInstantiator instantiator;

	public HarvestManager HarvestManager;
	public HarvestPostEventUIAnim HarvestPostEventUIAnim;
	public GameObject CollectParticles;

	public DynamicAudioSource EventAudio;
	private float m_pitchIncrement = .25f;
	private int m_maxPitchIncrements = 10;

	public void AnimationStart () {
	}

	public void AnimationEnd()
	{
	}

	IEnumerator SpawnParticles()
	{
		int i = 0;
		//instantiate 25 particles randomly around the centre point
		while(i < 25)
		{
			Vector2 rnd = UnityEngine.Random.insideUnitCircle;
			// insideUnitCircle stays within radius 1, so particles land within one unit of (1, 1,
			// 1) in x and z, always at height 1.
			var pos = new Vector3(1.0f + rnd.x, 1, 1.0f + rnd.y);
			instantiator.Instantiate (CollectParticles, pos, CollectParticles.transform.rotation);
			// The pitch rises by 0.25 per particle and is capped at 0.25 × 10 = 2.5; starting from
			// 1, it reaches the cap after six particles.
			EventAudio.source.pitch = Mathf.Min(EventAudio.source.pitch + m_pitchIncrement, m_pitchIncrement * m_maxPitchIncrements);
			EventAudio.Play();
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.1f));
			++i;
		}
		yield return null;

	}
}
