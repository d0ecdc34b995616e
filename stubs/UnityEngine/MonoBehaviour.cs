// Part of the stand-in for Unity's engine (UnityEngine.dll): MonoBehaviour, the base of the game's scripts.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Running, m_Started;

		public bool useGUILayout { get; set; }
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName) { return Messages.StartCoroutine(this, methodName, null, false); }
		public Coroutine StartCoroutine(string methodName, object value) { return Messages.StartCoroutine(this, methodName, value, true); }
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.m_Method == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }

		// Invoke runs on scaled time, from the frame after the call on.
		public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invoker.Add(this, methodName, time, repeatRate); }
		public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }
		public bool IsInvoking() { return Invoker.IsInvoking(this, null); }
		public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
		public void CancelInvoke() { Invoker.Cancel(this, null); }
	}
}
