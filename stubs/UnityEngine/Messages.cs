// Part of the stand-in for Unity's engine (UnityEngine.dll): script messages by name (lifecycle, SendMessage, Invoke, StartCoroutine(string)).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		// The script's methods of that name with at most one parameter, its own first, then those of its base classes (private ones too).
		static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !l.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						l.Add(m);
			return s_Cache[key] = l.ToArray();
		}

		static bool Accepts(ParameterInfo p, object value)
		{
			Type t = p.ParameterType;
			return value == null ? !t.IsValueType || Nullable.GetUnderlyingType(t) != null : t.IsInstanceOfType(value);
		}

		// Picks the overload for the value given (or none given), as Unity does: a method without parameter takes any call.
		static bool Pick(MethodInfo[] ms, object value, bool hasValue, out MethodInfo method, out object[] args)
		{
			method = null; args = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && Accepts(ps[0], value)) { method = m; args = new object[] { value }; return true; }
			}
			foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) { method = m; args = new object[0]; return true; }
			foreach (MethodInfo m in ms)
			{
				ParameterInfo p = m.GetParameters()[0];
				if (!hasValue && (p.HasDefaultValue || !p.ParameterType.IsValueType))
				{
					method = m; args = new object[] { p.HasDefaultValue ? p.DefaultValue : null }; return true;
				}
			}
			return false;
		}

		// An exception thrown by a script is logged and the frame goes on.
		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static void Deliver(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			IEnumerator routine = Call(mb, m, args) as IEnumerator;
			if (routine != null && m.ReturnType == typeof(IEnumerator)) Coroutine.Start(mb, routine, m.Name);
		}

		// Awake, Start, Update...: parameterless (OnApplicationPause takes its bool); an IEnumerator Start runs as a coroutine.
		internal static void Lifecycle(MonoBehaviour mb, string name, params object[] args)
		{
			foreach (MethodInfo m in Find(mb.GetType(), name))
				if (m.GetParameters().Length == args.Length) { Deliver(mb, m, args); return; }
		}


		static bool SendTo(GameObject go, string name, object value, bool hasValue)
		{
			if (!go.IsRunning) return false;
			bool found = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo[] ms = Find(mb.GetType(), name);
				if (ms.Length == 0) continue;
				found = true;
				MethodInfo m; object[] args;
				if (Pick(ms, value, hasValue, out m, out args)) Deliver(mb, m, args);
				else Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": no overload takes " + (hasValue ? (value == null ? "null" : value.GetType().Name) : "no argument"));
			}
			return found;
		}

		static void Missing(GameObject go, string name, SendMessageOptions options)
		{
			if (options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (!SendTo(go, name, value, hasValue)) Missing(go, name, options);
		}

		internal static void Upwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool found = false;
			for (Transform t = go.transform; t != null; t = t.m_Parent) found |= SendTo(t.m_GameObject, name, value, hasValue);
			if (!found) Missing(go, name, options);
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (!BroadcastTo(go, name, value, hasValue)) Missing(go, name, options);
		}

		static bool BroadcastTo(GameObject go, string name, object value, bool hasValue)
		{
			bool found = SendTo(go, name, value, hasValue);
			foreach (Transform t in go.transform.m_Children.ToArray()) found |= BroadcastTo(t.m_GameObject, name, value, hasValue);
			return found;
		}

		internal static void InvokeByName(MonoBehaviour mb, string name)
		{
			MethodInfo m; object[] args;
			if (Pick(Find(mb.GetType(), name), null, false, out m, out args)) Deliver(mb, m, args);
			else Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo m; object[] args;
			// Both failures log the same text here; Unity's message for an inactive object says
			// instead that the game object is inactive.
			if (!mb.gameObject.IsRunning || !Pick(Find(mb.GetType(), name), value, hasValue, out m, out args))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return Coroutine.Start(mb, null, name);
			}
			IEnumerator routine = Call(mb, m, args) as IEnumerator;
			return Coroutine.Start(mb, routine, name);
		}
	}
}
