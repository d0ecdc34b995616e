// Part of the stand-in for Unity's engine (UnityEngine.dll): rectangles, bounds, rays, screen resolution.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		public Vector2 size { get { return new Vector2(width, height); } }
		public bool Contains(Vector2 p) { return p.x >= x && p.x < xMax && p.y >= y && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
	}

	public struct Ray
	{
		Vector3 m_Direction;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.m_Mask = i; return m; }

		// Unity's built-in layers; the project's own named layers take the free slots from 8 on, in the order asked.
		static LayerMask()
		{
			string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
			for (int i = 0; i < builtin.Length; i++) s_names[i] = builtin[i];
		}

		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			for (int i = 0; i < 32; i++) if (s_names[i] == name) return i;
			for (int i = 8; i < 32; i++) if (s_names[i] == null) { s_names[i] = name; return i; }
			return -1;
		}

	}
}
