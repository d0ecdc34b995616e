// Part of the stand-in for Unity's engine (UnityEngine.dll): the Java bridge, whose plugins live on a device, not here.
using System;

namespace UnityEngine
{
	// Each call is logged and gives the empty value of its type ("" for a string, 0, false, null).
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		void Logged(string method, object[] args)
		{
			Debug.Log("[Android] " + m_ClassName + "." + method + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
		}

		static T Empty<T>() { return typeof(T) == typeof(string) ? (T)(object)"" : default(T); }

		public void Call(string methodName, params object[] args) { Logged(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Logged(methodName, args); return Empty<T>(); }
		public void CallStatic(string methodName, params object[] args) { Logged(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Logged(methodName, args); return Empty<T>(); }
		public T Get<T>(string fieldName) { return Empty<T>(); }
		public T GetStatic<T>(string fieldName) { return Empty<T>(); }
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
