// Engine stand-in: UnityEvent (listener lists invoked in order)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();

		protected void Add(Delegate d) { calls.Add(d); }
		/// <summary>
		/// Removes only the first matching entry, whereas Unity's RemoveListener drops every
		/// listener with the same target and method.
		/// </summary>
		protected void Remove(Delegate d) { calls.Remove(d); }

		/// <summary>A copy whose listeners on objects of a cloned hierarchy call the clones.</summary>
		internal UnityEventBase CloneMapped(Func<object, object> map)
		{
			var copy = (UnityEventBase)MemberwiseClone();
			copy.calls = calls.Select(d =>
			{
				var target = d.Target == null ? null : map(d.Target);
				return ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
			}).ToList();
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction d in calls.ToList()) d(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in calls.ToList()) d(arg0); }
	}
}
