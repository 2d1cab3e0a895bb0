// Engine stand-in: animation curve (linear interpolation between keys, clamped outside)
using System;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys) { m_keys = keys.OrderBy(k => k.time).ToArray(); }
		public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = value.OrderBy(k => k.time).ToArray(); } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		/// <summary>
		/// Unity curves ease by tangents; only Linear curves match here.
		/// </summary>
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Length; i++)
				if (time <= m_keys[i].time)
				{
					var a = m_keys[i - 1]; var b = m_keys[i];
					return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			return m_keys[m_keys.Length - 1].value;
		}
	}
}
