// Part of the stand-in for Unity's engine (UnityEngine.dll): Debug, writing to EngineHost.LogWriter (the console by default).
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		/// <summary>
		/// Always true in this stub, unlike Unity, which gives false in a release player build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { EngineHost.Write(Format("Log", message, null)); }
		public static void Log(object message, Object context) { EngineHost.Write(Format("Log", message, context)); }
		public static void LogWarning(object message) { EngineHost.Write(Format("Warning", message, null)); }
		public static void LogWarning(object message, Object context) { EngineHost.Write(Format("Warning", message, context)); }
		public static void LogError(object message) { EngineHost.Write(Format("Error", message, null)); }
		public static void LogError(object message, Object context) { EngineHost.Write(Format("Error", message, context)); }
		public static void LogException(Exception exception) { EngineHost.Write(Format("Exception", exception, null)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		static string Format(string kind, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			return "[" + kind + "] " + text + ((object)context != null ? " (" + context.name + ")" : "");
		}
	}
}
