// Part of the stand-in for Unity's engine (UnityEngine.dll): renderers, cameras (a simple projection), lights and render settings - holders, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true;
		public Material sharedMaterial;
		[NonSerialized] bool m_OwnMaterial;
		// The renderer's own copy of its material, made on first use, as Unity does.
		public Material material
		{
			get
			{
				if (!m_OwnMaterial)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material((Shader)null);
					m_OwnMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; m_OwnMaterial = true; }
		}
		/// <summary>
		/// This is always a box of zero size at the transform's position, unlike Unity, whose
		/// renderer bounds enclose the rendered mesh in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f, depth;
		public bool orthographic;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		float m_Aspect = -1f;

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : pixelWidth / pixelHeight; } set { m_Aspect = value; } }
		/// <summary>
		/// pixelWidth and pixelHeight are floats here, unlike Unity's ints, so aspect and
		/// ScreenToViewportPoint can use fractional pixel sizes.
		/// </summary>
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }

		// The first enabled camera tagged MainCamera.
		public static Camera main { get { foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; } }
		public static Camera[] allCameras { get { return Array.FindAll((Camera[])FindObjectsOfType(typeof(Camera)), c => c.enabled); } }

		// Viewport: (0,0) lower left to (1,1) upper right; z is the distance along the camera's forward axis.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographic ? orthographicSize : c.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (h == 0f) h = 1e-6f;
			return new Vector3(0.5f + c.x / (h * aspect) * 0.5f, 0.5f + c.y / h * 0.5f, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 c = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
			return transform.position + transform.rotation * c;
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
			// A perspective ray starts at the camera's position here, unlike Unity, whose screen
			// and viewport rays start on the near plane.
			return new Ray(orthographic ? near : transform.position, far - near);
		}
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
	}

	public sealed class LightmapData
	{
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.Single;
	}

	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public sealed class QualitySettings
	{
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; } = true;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}
}
