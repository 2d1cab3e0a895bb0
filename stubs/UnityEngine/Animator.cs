// Engine stand-in: Animator (records parameters and the played state), state info and state machine behaviours
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		[System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[System.NonSerialized] string state;
		[System.NonSerialized] float stateStartedAt;
		[System.NonSerialized] readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

		/// <summary>Every parameter set so far (triggers are true until reset).</summary>
		public IReadOnlyDictionary<string, object> recordedParameters { get { return parameters; } }


		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		/// <summary>
		/// layer and normalizedTime are ignored, and the switch is immediate, with exit and enter
		/// called at once; Unity switches state at the next animator update and starts from the
		/// given normalized time.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			var info = GetCurrentAnimatorStateInfo(0);
			if (state != null) foreach (var b in behaviours) b.OnStateExit(this, info, 0);
			state = stateName;
			stateStartedAt = Time.time;
			info = GetCurrentAnimatorStateInfo(0);
			foreach (var b in behaviours) b.OnStateEnter(this, info, 0);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// length is fixed at 1 and layerIndex is ignored, so normalizedTime is seconds in the
			// state times speed: 2 s at speed 0.5 gives 1.
			return new AnimatorStateInfo { stateName = state, length = 1f, normalizedTime = (Time.time - stateStartedAt) * speed };
		}

		/// <summary>Attaches a state machine behaviour (the controller asset would hold it).</summary>
		public T AddBehaviour<T>() where T : StateMachineBehaviour
		{
			var b = ScriptableObject.CreateInstance<T>();
			behaviours.Add(b);
			return b;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
