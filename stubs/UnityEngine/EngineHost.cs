// Part of the stand-in for Unity's engine (UnityEngine.dll): the host's side (player, tests) - the frame loop, scenes, object registry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_Loads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();
		static string s_DataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
		static bool s_Loading, s_QuitSent;

		// Asked to build a scene by name when the code loads one (its objects get Awake/OnEnable once it returns); false: cannot, logged.
		public static Func<string, bool> SceneBuilder;

		// Where the logs go (Console.Out when null).
		public static TextWriter LogWriter;

		// Root of PlayerPrefs' file, persistentDataPath, temporaryCachePath and Resources/ (default: <system temp>/UnityEngineStandIn).
		public static string DataPath
		{
			get { return s_DataPath; }
			set { s_DataPath = value; PlayerPrefs.Unload(); Resources.Unload(); }
		}

		// Set by Application.Quit; the host ends its loop.
		public static bool QuitRequested { get; internal set; }

		// Resources.Load finds these before files under DataPath/Resources; path without extension, as Resources.Load is given it.
		// A GameObject registered here is a prefab: taken out of the scene, it gets no messages; Instantiate gives live copies.
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null)
			{
				bool was = go.IsRunning;
				go.transform.parent = null;
				go.m_Asset = true;
				ActivationChanged(go, was);
			}
			Resources.Register(path, asset);
		}

		// A new, empty prefab registered under path: add its components (and parent children to it before adding theirs)
		// without any of them getting Awake.
		public static GameObject NewPrefab(string path, string name)
		{
			bool loading = s_Loading;
			s_Loading = true;
			GameObject go = new GameObject(name);
			s_Loading = loading;
			RegisterResource(path, go);
			return go;
		}

		public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }

		// One frame: WWW completions, Start, FixedUpdate, Update, Invokes, coroutines, LateUpdate, end-of-frame coroutines,
		// destroys that are due, scene loads asked for.
		public static void Step(float deltaTime)
		{
			Time.Advance(Math.Max(0f, deltaTime));
			WWW.Poll();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Running && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Messages.Lifecycle(mb, "Start"); }
			EachRunning("FixedUpdate");
			EachRunning("Update");
			NavMeshAgent.StepAll(Time.deltaTime);
			Physics.StepTriggers();
			Invoker.RunPass();
			Coroutine.RunPass(false);
			EachRunning("LateUpdate");
			Coroutine.RunPass(true);
			RunDestroys();
			RunLoads();
			if (QuitRequested && !s_QuitSent) { s_QuitSent = true; SendToAll("OnApplicationQuit"); }
		}

		// Destroys every object (OnDisable/OnDestroy run) and clears time, invokes, coroutines, loads and PlayerPrefs in memory.
		public static void Reset()
		{
			s_Loads.Clear();
			s_DestroyQueue.Clear();
			s_Loading = false;
			for (int i = 0; i < 10 && s_Objects.Exists(g => !g.m_Destroyed); i++)
				foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			Coroutine.Clear();
			Invoker.Clear();
			NavMeshAgent.Clear();
			WWW.Clear();
			Resources.Clear();
			PlayerPrefs.Reset();
			Time.Reset();
			Application.Reset();
			QuitRequested = s_QuitSent = false;
		}

		static void EachRunning(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Running && mb.m_Started && !mb.m_Destroyed) Messages.Lifecycle(mb, message);
		}

		static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.IsLive) Messages.Lifecycle(mb, message, args);
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static GameObject[] SceneObjects()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			return s_Objects.Where(g => g.IsLive).ToArray();
		}

		// A clone's components come as they are: no required components added, no messages until the copy is whole.
		internal static Component AddComponent(GameObject go, Type type, bool messages)
		{
			if (go.m_Destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + (type == null ? "null" : type.Name) + " to " + go.name);
				return null;
			}
			if (messages)
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, true);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_Behaviours.Add(mb);
				if (messages && !s_Loading && go.IsRunning) Wake(mb);
			}
			return c;
		}

		internal static Type FindComponentType(string name)
		{
			Type found;
			if (s_TypeCache.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
				if (found != null) break;
			}
			return s_TypeCache[name] = found;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Lifecycle(mb, "Awake"); }
			if (mb.m_Enabled && !mb.m_Running && !mb.m_Destroyed && mb.gameObject.IsRunning) { mb.m_Running = true; Messages.Lifecycle(mb, "OnEnable"); }
		}

		// A GameObject became active in the scene (Awake once, then OnEnable) or stopped being (OnDisable, its coroutines end).
		internal static void ActivationChanged(GameObject go, bool was)
		{
			bool now = go.IsRunning;
			if (was && !now) Deactivate(go);
			else if (!was && now && !s_Loading) Activate(go);
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsRunning) return;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) Wake(mb);
			}
			foreach (Transform t in go.transform.m_Children.ToArray()) if (t.m_GameObject.IsRunning) Activate(t.m_GameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Coroutine.Stop(mb, x => true);
				if (mb.m_Running) { mb.m_Running = false; Messages.Lifecycle(mb, "OnDisable"); }
			}
			foreach (Transform t in go.transform.m_Children.ToArray()) Deactivate(t.m_GameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed) return;
			if (mb.m_Enabled && !mb.m_Running && mb.m_Awoken && !s_Loading && mb.gameObject.IsRunning) { mb.m_Running = true; Messages.Lifecycle(mb, "OnEnable"); }
			else if (!mb.m_Enabled && mb.m_Running) { mb.m_Running = false; Messages.Lifecycle(mb, "OnDisable"); }
		}

		internal static void QueueDestroy(Object obj, float delay) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		static void RunDestroys()
		{
			while (true)
			{
				List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(e => e.Value <= Time.time);
				if (due.Count == 0) return;
				s_DestroyQueue.RemoveAll(e => e.Value <= Time.time);
				foreach (KeyValuePair<Object, float> e in due) DestroyNow(e.Key);
			}
		}

		// OnDisable for what was running, then OnDestroy for what got Awake; children go with their parent.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.IsRunning) Deactivate(go);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				DestroyTree(go);
				return;
			}
			Component c = obj as Component;
			if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Coroutine.Stop(mb, x => true);
					if (mb.m_Running) { mb.m_Running = false; Messages.Lifecycle(mb, "OnDisable"); }
					if (mb.m_Awoken) Messages.Lifecycle(mb, "OnDestroy");
				}
				c.m_GameObject.m_Components.Remove(c);
			}
			obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Messages.Lifecycle(mb, "OnDestroy");
			}
			foreach (Transform t in go.transform.m_Children.ToArray()) DestroyTree(t.m_GameObject);
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			go.m_Destroyed = true;
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			s_Loads.Add(new KeyValuePair<string, AsyncOperation>((additive ? "+" : "-") + name, op));
			return op;
		}

		// A single load destroys the root objects not kept by DontDestroyOnLoad; the host builds the scene, then its objects wake.
		// Loads asked for while a scene wakes are built too, until none is left, so they are in place before the next Start.
		static void RunLoads()
		{
			while (s_Loads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = s_Loads[0];
				s_Loads.RemoveAt(0);
				string name = load.Key.Substring(1);
				if (load.Key[0] == '-')
					foreach (GameObject go in SceneObjects())
						if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
				bool built = false;
				s_Loading = true;
				try { built = SceneBuilder != null && SceneBuilder(name); }
				catch (Exception e) { Debug.LogException(e); }
				finally { s_Loading = false; }
				if (!built) Debug.LogError("Level '" + name + "' couldn't be loaded: the host cannot build it.");
				Application.SetLoaded(name);
				foreach (GameObject go in SceneObjects()) if (go.transform.m_Parent == null && go.IsRunning) Activate(go);
				load.Value.m_Done = true;
			}
		}

		internal static void Write(string line)
		{
			TextWriter w = LogWriter ?? Console.Out;
			w.WriteLine(line);
		}
	}
}
