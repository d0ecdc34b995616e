// Part of the stand-in for Unity's engine (UnityEngine.dll): the Java bridge, whose plugins live on a device, not here.
using System;
using System.Collections;

namespace UnityEngine
{
	// Each call is logged and gives the empty value of its type ("" for a string, 0, false, null); but the common plugin names
	// the object its plugins answer to, and the billing plugin answers each purchase there unpaid.
	public class AndroidJavaObject : IDisposable
	{
		const string CallbackName = "PluginsCallback";
		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		void Logged(string method, object[] args)
		{
			Debug.Log("[Android] " + m_ClassName + "." + method + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
		}

		// As the device's UnitySendMessage does: the callback object gets the message a frame later.
		static void UnitySendMessage(string method, string text)
		{
			GameObject go = GameObject.Find(CallbackName);
			if (go == null) Debug.LogError("UnitySendMessage: object " + CallbackName + " not found");
			else go.GetComponent<MonoBehaviour>().StartCoroutine(Deliver(go, method, text));
		}

		static IEnumerator Deliver(GameObject go, string method, string text)
		{
			yield return null;
			go.SendMessage(method, text);
		}

		static T Empty<T>() { return typeof(T) == typeof(string) ? (T)(object)"" : default(T); }

		public void CallStatic(string methodName, params object[] args)
		{
			Logged(methodName, args);
			if (m_ClassName == "com.galnevia.unityplugins.UnityPluginFenretoSIAP" && methodName == "Purchase")
				UnitySendMessage("OnPurchaseFailed", "{\"transactionId\":\"" + args[0] + "\",\"error\":1}");
		}
		public T CallStatic<T>(string methodName, params object[] args) { Logged(methodName, args); return methodName == "getCallbackName" ? (T)(object)CallbackName : Empty<T>(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
