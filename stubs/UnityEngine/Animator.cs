// Engine stand-in: Animator (records parameters and the played state), state info and state machine behaviours
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) { return stateName == name; }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		[System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[System.NonSerialized] string state;
		[System.NonSerialized] float stateStartedAt;
		[System.NonSerialized] readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

		/// <summary>Every parameter set so far (triggers are true until reset).</summary>
		public IReadOnlyDictionary<string, object> recordedParameters { get { return parameters; } }
		/// <summary>The state last played.</summary>
		public string playedState { get { return state; } }


		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int i ? i : 0; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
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
			return new AnimatorStateInfo { stateName = state, length = 1f, normalizedTime = (Time.time - stateStartedAt) * speed };
		}

		/// <summary>Attaches a state machine behaviour (the controller asset would hold it).</summary>
		public T AddBehaviour<T>() where T : StateMachineBehaviour
		{
			var b = ScriptableObject.CreateInstance<T>();
			behaviours.Add(b);
			return b;
		}
		public T GetBehaviour<T>() where T : StateMachineBehaviour { foreach (var b in behaviours) if (b is T t) return t; return null; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
