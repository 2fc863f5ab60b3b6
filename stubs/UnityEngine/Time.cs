// Stand-in for UnityEngine.Time: advanced by PlayerLoop's frames, not by the clock.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - PlayerLoop.sceneLoadTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>Fixed updates run once a frame here, so the fixed time is the frame time.</summary>
		public static float fixedTime { get { return time; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
	}
}
