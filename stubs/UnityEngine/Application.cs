// Part of the stand-in for Unity's engine (UnityEngine.dll): Application, Screen, SystemInfo, Input - a headless Android device.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		// Android: the only platform the game's plugins cover.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; private set; } = "";
		/// <summary>
		/// In this stub this is a folder under EngineHost.DataPath, created on every read, unlike
		/// Unity, which gives the app's own storage folder on the device.
		/// </summary>
		public static string persistentDataPath { get { return Dir(""); } }
		public static string temporaryCachePath { get { return Dir("cache"); } }
		public static string bundleIdentifier { get; set; } = "com.example.game";

		static string Dir(string sub)
		{
			string d = Path.Combine(EngineHost.DataPath, sub);
			Directory.CreateDirectory(d);
			return d;
		}

		// Loads take effect at the end of the frame: EngineHost.Step asks EngineHost.SceneBuilder for the scene.
		public static void LoadLevel(string name) { EngineHost.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { EngineHost.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.QueueLoad(name, false); }

		/// <summary>
		/// This stub only logs the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; }

		internal static void SetLoaded(string name) { loadedLevelName = name; }
		internal static void Reset() { loadedLevelName = ""; }
	}

	public sealed class Screen
	{
		static Resolution s_Res = new Resolution { width = 1280, height = 720 };
		public static int width { get { return s_Res.width; } }
		public static int height { get { return s_Res.height; } }
		public static Resolution currentResolution { get { return s_Res; } }
		public static int sleepTimeout { get; set; }
		/// <summary>
		/// The fullscreen argument is ignored in this stub, unlike Unity, which applies it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_Res.width = width; s_Res.height = height; }
	}


	public sealed class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
		public static string deviceModel { get { return "Headless Android"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS"; } }
	}

	// No touch screen, keys or mouse here: nothing is ever pressed.
	public sealed class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
	}
}
