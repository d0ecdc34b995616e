// Part of the stand-in for Unity's engine (UnityEngine.dll): Resources (objects the host registered, then files under EngineHost.DataPath/Resources), asset bundles, cache.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Files = new Dictionary<string, Object>();

		internal static void Register(string path, Object asset) { s_Registered[path] = asset; }
		internal static void Unload() { s_Files.Clear(); }
		internal static void Clear() { s_Files.Clear(); s_Registered.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// path has no extension; the first file of that name whose asset is of the type asked for.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (s_Registered.TryGetValue(path, out o) && o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
			string full = Path.Combine(EngineHost.DataPath, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				o = FromFile(file);
				if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		// The editor's loader: a path from the project folder, here from EngineHost.DataPath, with its extension.
		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			Object o;
			if (s_Registered.TryGetValue(assetPath, out o) && o != null && type.IsInstanceOfType(o)) return o;
			o = FromFile(Path.Combine(EngineHost.DataPath, assetPath));
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }

		// The same file gives the same object until it is destroyed.
		internal static Object FromFile(string file)
		{
			Object o;
			if (s_Files.TryGetValue(file, out o) && o != null) return o;
			if (!File.Exists(file)) return null;
			o = FromBytes(Path.GetExtension(file).ToLowerInvariant(), File.ReadAllBytes(file));
			if (o == null) return null;
			o.name = Path.GetFileNameWithoutExtension(file);
			return s_Files[file] = o;
		}

		internal static Object FromBytes(string extension, byte[] bytes)
		{
			switch (extension)
			{
				case ".png": case ".jpg": case ".jpeg": case ".gif":
					Texture2D t = new Texture2D(2, 2);
					return t.LoadImage(bytes) ? t : null;
				case ".ogg": case ".wav": case ".mp3": case ".aif":
					return new AudioClip();
				case ".txt": case ".bytes": case ".json": case ".xml": case ".csv": case ".html": case ".htm": case ".yaml":
					return new TextAsset(bytes);
			}
			return null;
		}
	}

	// Unity's bundles are of its own binary format, which is not read here: a bundle holds nothing, so loads fall back to Resources.
	public sealed class AssetBundle : Object
	{
		AssetBundle() { }
		internal static AssetBundle FromBytes(byte[] bytes) { return bytes != null && bytes.Length > 0 ? new AssetBundle() : null; }
		public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }
		public bool Contains(string name) { return false; }
		public Object Load(string name, Type type) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class Caching
	{
		public static bool ready { get { return true; } }
		public static bool CleanCache() { return true; }
	}
}
