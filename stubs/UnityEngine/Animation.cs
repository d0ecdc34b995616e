// Part of the stand-in for Unity's engine (UnityEngine.dll): legacy Animation (clips play for their length on game time), Animator, AnimationCurve.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	// Its time runs on Time.time from Play on; a clip that does not loop stops playing at its length.
	[Serializable]
	public sealed class AnimationState
	{
		float m_Start, m_TimeAtStart;
		internal bool m_Playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { return m_Playing ? m_TimeAtStart + (Time.time - m_Start) * speed : m_TimeAtStart; } set { m_TimeAtStart = value; m_Start = Time.time; } }
		bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }
		internal bool IsPlaying { get { return m_Playing && (Loops || time < length); } }
		internal void Start(float from) { m_Playing = true; time = from; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;

		AnimationState Find(string name) { return m_States.Find(s => s.name == name); }
		public AnimationState this[string name] { get { return Find(name); } }
		public AnimationClip GetClip(string name) { AnimationState s = Find(name); return s != null ? s.clip : null; }

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
			if (this.clip == null) this.clip = clip;
		}

		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = Find(animation);
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in m_States) if (mode == PlayMode.StopAll || o.layer == s.layer) o.m_Playing = false;
			s.Start(0f);
			return true;
		}

		/// <summary>
		/// Switches at once with no blend, while Unity fades over 0.3 seconds.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void Stop() { foreach (AnimationState s in m_States) s.m_Playing = false; }
		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.IsPlaying; }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public sealed class AnimationEvent
	{
		public string stringParameter = "";
		public int intParameter;
		public Object objectReferenceParameter;
		public AnimationState animationState { get; internal set; }
	}

	/// <summary>
	/// Empty body: none of Unity's Animator members, such as SetTrigger or Play, exist here.
	/// </summary>
	public class Animator : Behaviour
	{
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
	}

	// Cubic Hermite between keys; AddKey gives smooth tangents (flat at the two ends). Outside the keys the curve is clamped.
	public sealed class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();
		public AnimationCurve(params Keyframe[] keys) { m_Keys.AddRange(keys); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }

		public int AddKey(float time, float value)
		{
			if (m_Keys.Exists(k => k.time == time)) return -1;
			int i = m_Keys.FindIndex(k => k.time > time);
			if (i < 0) i = m_Keys.Count;
			m_Keys.Insert(i, new Keyframe(time, value));
			for (int j = Math.Max(0, i - 1); j <= Math.Min(m_Keys.Count - 1, i + 1); j++) Smooth(j);
			return i;
		}


		void Smooth(int i)
		{
			Keyframe k = m_Keys[i];
			float slope = 0f;
			if (i > 0 && i < m_Keys.Count - 1) slope = (m_Keys[i + 1].value - m_Keys[i - 1].value) / (m_Keys[i + 1].time - m_Keys[i - 1].time);
			k.inTangent = k.outTangent = slope;
			m_Keys[i] = k;
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[m_Keys.Count - 1].time) return m_Keys[m_Keys.Count - 1].value;
			int i = m_Keys.FindIndex(k => k.time > time) - 1;
			Keyframe a = m_Keys[i], b = m_Keys[i + 1];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
