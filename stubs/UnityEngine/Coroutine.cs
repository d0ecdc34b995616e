// Part of the stand-in for Unity's engine (UnityEngine.dll): coroutines, yield instructions and Invoke, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> s_All = new List<Coroutine>();
		static bool s_InEndOfFrame;
		internal MonoBehaviour m_Owner;
		internal string m_Method;
		internal IEnumerator m_Routine;
		internal bool m_Done, m_EndOfFrame;
		int m_Frame;
		float m_Until;
		object m_Wait;

		Coroutine() { }

		// The first step runs at once, inside StartCoroutine.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
			if (routine == null) { c.m_Done = true; if (method == null) Debug.LogError("StartCoroutine: routine is null"); return c; }
			if (!owner.gameObject.IsRunning)
			{
				c.m_Done = true;
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return c;
			}
			s_All.Add(c);
			c.MoveNext();
			return c;
		}

		void MoveNext()
		{
			object y;
			try
			{
				if (!m_Routine.MoveNext()) { Finish(); return; }
				y = m_Routine.Current;
			}
			catch (Exception e) { Debug.LogException(e); Finish(); return; }
			m_Wait = null;
			m_Until = 0f;
			m_EndOfFrame = y is WaitForEndOfFrame;
			m_Frame = Time.frameCount + (m_EndOfFrame && !s_InEndOfFrame ? 0 : 1);
			if (y is WaitForSeconds) m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is Coroutine || y is WWW || y is AsyncOperation) { m_Wait = y; m_Frame = Time.frameCount; }
		}

		// A coroutine waiting for this one goes on at once, as in Unity.
		void Finish()
		{
			m_Done = true;
			foreach (Coroutine c in s_All.ToArray())
				if (c.m_Wait == this && !c.m_Done && !c.m_Owner.m_Destroyed && c.m_Owner.gameObject.IsRunning && !c.Waiting) c.MoveNext();
		}

		bool Waiting
		{
			get
			{
				if (Time.frameCount < m_Frame || Time.time < m_Until) return true;
				if (m_Wait is Coroutine) return !((Coroutine)m_Wait).m_Done;
				if (m_Wait is WWW) return !((WWW)m_Wait).isDone;
				if (m_Wait is AsyncOperation) return !((AsyncOperation)m_Wait).isDone;
				return false;
			}
		}

		// A coroutine dies with its object, or when its GameObject is deactivated.
		internal static void RunPass(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.IsRunning) { c.m_Done = true; continue; }
				if (c.m_EndOfFrame == endOfFrame && !c.Waiting) c.MoveNext();
			}
			s_InEndOfFrame = false;
			s_All.RemoveAll(c => c.m_Done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_All) if (c.m_Owner == (object)owner && match(c)) c.m_Done = true;
		}

		internal static void Clear() { s_All.Clear(); }
	}

	static class Invoker
	{
		sealed class Entry { public MonoBehaviour owner; public string name; public float time; public int frame; public bool done; }
		static readonly List<Entry> s_All = new List<Entry>();

		public static void Add(MonoBehaviour owner, string name, float delay)
		{
			s_All.Add(new Entry { owner = owner, name = name, time = Time.time + delay, frame = Time.frameCount });
		}

		public static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_All.Exists(e => !e.done && e.owner == (object)owner && e.name == name);
		}

		public static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Entry e in s_All) if (e.owner == (object)owner && e.name == name) e.done = true;
		}

		public static void RunPass()
		{
			foreach (Entry e in s_All.ToArray())
			{
				if (e.done) continue;
				if (e.owner.m_Destroyed) { e.done = true; continue; }
				if (e.frame >= Time.frameCount || e.time > Time.time) continue;
				e.done = true;
				Messages.InvokeByName(e.owner, e.name);
			}
			s_All.RemoveAll(e => e.done);
		}

		public static void Clear() { s_All.Clear(); }
	}
}
