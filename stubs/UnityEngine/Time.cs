// Part of the stand-in for Unity's engine (UnityEngine.dll): Time, advanced only by EngineHost.Step (tests step without sleeping).
namespace UnityEngine
{
	public sealed class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		// The sum of the unscaled steps, so that it stays in step with the rest of the frame loop.
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		static float s_LevelLoadTime;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = time; }

		internal static void Reset()
		{
			deltaTime = time = unscaledDeltaTime = unscaledTime = s_LevelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
