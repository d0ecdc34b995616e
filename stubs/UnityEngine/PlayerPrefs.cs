// Part of the stand-in for Unity's engine (UnityEngine.dll): PlayerPrefs, kept in EngineHost.DataPath/PlayerPrefs.json, written at each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_Store;

		static string FilePath { get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.json"); } }

		static Store Prefs
		{
			get
			{
				if (s_Store == null)
				{
					try { s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; }
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
					if (s_Store == null) s_Store = new Store();
				}
				return s_Store;
			}
		}

		internal static void Unload() { s_Store = null; }
		internal static void Reset() { s_Store = new Store(); }

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			Remove(key);
			into[key] = value;
			// Writes the file after every change, unlike Unity, which keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}

		public static void SetInt(string key, int value) { Set(Prefs.Ints, key, value); }
		public static void SetString(string key, string value) { Set(Prefs.Strings, key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Prefs.Ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Prefs.Strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Prefs.Ints.ContainsKey(key) || Prefs.Strings.ContainsKey(key); }

		static bool Remove(string key) { return Prefs.Ints.Remove(key) | Prefs.Strings.Remove(key); }
		public static void DeleteKey(string key) { if (Remove(key)) Save(); }

	}
}
