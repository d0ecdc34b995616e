// Part of the stand-in for Unity's engine (UnityEngine.dll): rectangles, bounds, rays, screen resolution.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	}

	// Physics.Raycast hits nothing, so a ray holds nothing.
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public struct Resolution
	{
		public int width, height;
	}

	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];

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
