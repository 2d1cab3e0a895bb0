// Engine stand-in: coroutine scheduler and Invoke timers on the game clock
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static bool inEndPhase;

		internal class PendingInvoke { public MonoBehaviour owner; public string method; public float at, repeat; }
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

		internal static Coroutine RunCoroutine(IEnumerator routine, MonoBehaviour owner)
		{
			var c = new Coroutine { owner = owner, root = routine };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(which).ToList()) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; break; }
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = y;
				c.stepFrame = Time.frameCount;
				c.stepInEnd = inEndPhase;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				break;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.wait is WaitForEndOfFrame) return endOfFrame && !(c.stepInEnd && c.stepFrame == Time.frameCount);
			if (endOfFrame) return false;
			if (c.wait is WaitForSeconds) return Time.time >= c.resumeAt;
			if (c.wait is Coroutine other) return other.done;
			if (c.wait is AsyncOperation op) return op.isDone;
			return Time.frameCount > c.stepFrame;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			inEndPhase = endOfFrame;
			foreach (var c in coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner != null && (c.owner.destroyed || !c.owner.go.activeInHierarchy)) { c.done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			inEndPhase = false;
			coroutines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			invokes.Add(new PendingInvoke { owner = mb, method = method, at = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour mb, string method)
		{
			invokes.RemoveAll(i => i.owner == mb && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method) { return invokes.Any(i => i.owner == mb && i.method == method); }

		static void RunInvokes()
		{
			foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
			{
				if (i.repeat < 0f) invokes.Remove(i); else i.at += Math.Max(i.repeat, 0.0001f);
				if (!i.owner.destroyed && i.owner.go.activeInHierarchy) Call(i.owner, i.method);
			}
		}
	}
}
