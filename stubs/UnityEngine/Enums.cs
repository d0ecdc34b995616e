// Part of the stand-in for Unity's engine (UnityEngine.dll): enumerations.
namespace UnityEngine
{
	/// <summary>
	/// Each enum holds only a few of Unity's members, each with the number Unity gives it.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum DeviceType { Handheld = 1 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum LightType { Directional = 1, Point = 2 }
	public enum LightmapsMode { Single }
	public enum ObstacleAvoidanceType { LowQualityObstacleAvoidance = 1, HighQualityObstacleAvoidance = 4 }
	public enum NavMeshPathStatus { PathComplete }

	public enum KeyCode { Backspace = 8, Escape = 27 }
}
