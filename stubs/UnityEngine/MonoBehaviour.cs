// Part of the stand-in for Unity's engine (UnityEngine.dll): MonoBehaviour, the base of the game's scripts.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Running, m_Started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return Messages.StartCoroutine(this, methodName, null, false); }
		public Coroutine StartCoroutine(string methodName, object value) { return Messages.StartCoroutine(this, methodName, value, true); }
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.m_Method == methodName); }
		public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }

		// Invoke runs on scaled time, from the frame after the call on.
		public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time); }
		public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }
		public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
	}
}
