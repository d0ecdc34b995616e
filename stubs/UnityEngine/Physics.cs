// Part of the stand-in for Unity's engine (UnityEngine.dll): colliders and physics - holders; there is no physics world, so no ray hits;
// trigger contacts of moving colliders (CharacterController) are found by bounds on the frame loop.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;

		// The world box around the collider's own box.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox();
				Vector3 min = Vector3.one * float.MaxValue, max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f);
					Vector3 p = transform.TransformPoint(local.center + Vector3.Scale(local.extents, corner));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBox() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBox() { return new Bounds(center, Vector3.one * radius * 2f); }
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		internal override Bounds LocalBox() { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }
	}

	public sealed class Physics
	{
		static List<KeyValuePair<Collider, Collider>> s_Contacts = new List<KeyValuePair<Collider, Collider>>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = default(RaycastHit); return false; }

		// After the agents move (EngineHost.Step): OnTriggerEnter when a CharacterController comes to overlap a trigger collider,
		// OnTriggerExit when it leaves it; each side is told of the other.
		internal static void StepTriggers()
		{
			List<Collider> movers = new List<Collider>(), triggers = new List<Collider>();
			foreach (GameObject go in EngineHost.SceneObjects())
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col == null || !col.enabled || !go.IsRunning) continue;
					if (col.isTrigger) triggers.Add(col);
					else if (col is CharacterController) movers.Add(col);
				}
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			foreach (Collider m in movers)
				foreach (Collider t in triggers)
					if (m.gameObject != t.gameObject && Overlap(m.bounds, t.bounds)) now.Add(new KeyValuePair<Collider, Collider>(m, t));
			List<KeyValuePair<Collider, Collider>> before = s_Contacts;
			s_Contacts = now;
			foreach (KeyValuePair<Collider, Collider> p in before) if (!Has(now, p)) Tell(p, "OnTriggerExit");
			// No OnTriggerStay is sent for pairs that stay in contact, where Unity sends it each
			// physics step.
			foreach (KeyValuePair<Collider, Collider> p in now) if (!Has(before, p)) Tell(p, "OnTriggerEnter");
		}

		static bool Has(List<KeyValuePair<Collider, Collider>> list, KeyValuePair<Collider, Collider> p)
		{
			return list.Exists(q => ReferenceEquals(q.Key, p.Key) && ReferenceEquals(q.Value, p.Value));
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 d = a.center - b.center, e = a.extents + b.extents;
			return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
		}

		static void Tell(KeyValuePair<Collider, Collider> p, string message)
		{
			Messages.Send(p.Value.gameObject, message, p.Key, true, SendMessageOptions.DontRequireReceiver);
			Messages.Send(p.Key.gameObject, message, p.Value, true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
