// Part of the stand-in for Unity's engine (UnityEngine.dll): Instantiate, a deep copy of a GameObject and its children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The clone is named "<name>(Clone)"; references into the copied hierarchy point at the copies.
		internal static Object Instantiate(Object original, KeyValuePair<Vector3, Quaternion>? place)
		{
			if (original == null) { Debug.LogError("The Object you want to instantiate is null."); return null; }
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null) { Object copy = original is Material ? new Material((Material)original) : original.CloneAsset(); copy.name = original.name + "(Clone)"; return copy; }
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = Build(src, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			root.name = src.name + "(Clone)";
			root.transform.position = place.HasValue ? place.Value.Key : src.transform.position;
			root.transform.rotation = place.HasValue ? place.Value.Value : src.transform.rotation;
			EngineHost.ActivationChanged(root, false);
			return map[original];
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_Active = src.m_Active;
			go.layer = src.layer;
			go.tag = src.tag;
			go.isStatic = src.isStatic;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			map[src] = go;
			map[src.transform] = t;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = EngineHost.AddComponent(go, c.GetType(), false);
				if (copy == null) continue;
				if (c is Behaviour) ((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children) Build(child.m_GameObject, t, map);
			return go;
		}

		// Unity copies what it serializes: in the game's scripts, public and [SerializeField] fields of serializable types;
		// the stand-ins of engine and plugin components keep all their state in fields, so all of theirs (what cannot be
		// copied is shared). Other fields keep their initial value; delegates are never copied.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool scriptRules = t.Assembly.GetName().Name.StartsWith("Assembly-CSharp");
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
					if (scriptRules && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
					object v;
					if (Copy(f.GetValue(from), map, depth, !scriptRules, out v)) f.SetValue(to, v);
				}
			}
		}

		static bool Copy(object value, Dictionary<Object, Object> map, int depth, bool share, out object result)
		{
			result = value;
			if (value == null || value is string) return true;
			Object o = value as Object;
			if (o != null) { Object m; if (map.TryGetValue(o, out m)) result = m; return true; }
			Type vt = value.GetType();
			if (vt.IsValueType) return true;
			if (value is Delegate) return false;
			if (depth > 7) return share;
			Array a = value as Array;
			if (a != null)
			{
				if (a.Rank != 1) return false;
				Array na = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; if (Copy(a.GetValue(i), map, depth + 1, share, out e)) na.SetValue(e, i); }
				result = na;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)value) { object e; nl.Add(Copy(item, map, depth + 1, share, out e) ? e : null); }
				result = nl;
				return true;
			}
			if (!vt.IsDefined(typeof(SerializableAttribute), false) || (vt.Namespace ?? "").StartsWith("System")) return share;
			// Made with its parameterless constructor, then given the serialized fields, as Unity does.
			result = Activator.CreateInstance(vt, true);
			CopyFields(value, result, map, depth + 1);
			return true;
		}
	}
}
