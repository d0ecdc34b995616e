// Part of the stand-in for Unity's engine (UnityEngine.dll): GameObject, its components, active state, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true, m_Asset, m_DontDestroyOnLoad;
		public int layer;
		public bool isStatic;
		string m_Tag = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineHost.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// A tag that is not defined just gives false here, where Unity logs an error that the tag
		/// is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); } }

		// In the scene (not destroyed, not a prefab the host registered): only these get messages.
		internal bool IsLive { get { return !m_Destroyed && !m_Transform.root.m_GameObject.m_Asset; } }
		internal bool IsRunning { get { return IsLive && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = IsRunning;
			m_Active = value;
			EngineHost.ActivationChanged(this, was);
		}

		public Component AddComponent(Type type) { return EngineHost.AddComponent(this, type, true); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Unity 4 resolves the class name among the loaded scripts and engine classes.
		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindComponentType(className);
			if (t == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
			return AddComponent(t);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component { return (T[])ToArray(Collect(typeof(T), false, false), typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			List<Component> l = Collect(type, true, false);
			return l.Count > 0 ? l[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return (T[])ToArray(Collect(typeof(T), true, includeInactive), typeof(T)); }

		// Depth first, this object first; without includeInactive only objects active in the hierarchy.
		List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, children, includeInactive, l);
			return l;
		}

		void Collect(Type type, bool children, bool includeInactive, List<Component> into)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) into.Add(c);
			if (children) foreach (Transform t in m_Transform.m_Children) t.m_GameObject.Collect(type, true, includeInactive, into);
		}

		static Array ToArray(List<Component> l, Type type)
		{
			Array a = Array.CreateInstance(type, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return a;
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
		public void SendMessageUpwards(string methodName, object value) { Messages.Upwards(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Broadcast(this, methodName, null, false, options); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// Searches active objects of the scene; "a/b" is a path from a root object.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			int slash = name.Length > 1 ? name.IndexOf('/', 1) : -1;
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (slash < 0) { if (go.name == name) return go; continue; }
				if (go.m_Transform.m_Parent != null || go.name != name.Substring(0, slash).TrimStart('/')) continue;
				Transform t = go.m_Transform.Find(name.Substring(slash + 1));
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			// A tag that is not defined gives an empty array here, where Unity throws a
			// UnityException.
			foreach (GameObject go in EngineHost.SceneObjects()) if (go.activeInHierarchy && go.m_Tag == tag) l.Add(go);
			return l.ToArray();
		}
	}
}
