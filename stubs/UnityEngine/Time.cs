// Stand-in for UnityEngine.Time (Unity engine): the simulated clock that Engine.Frame advances (frames of 1/30 s, fixed steps of 0.02 s).
namespace UnityEngine
{
	public static class Time
	{
		internal static double now, unscaled, levelStart;
		internal static float delta;
		internal static int frames;
		internal static bool inFixedStep;

		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
		public static int frameCount { get { return frames; } }

		internal static void Reset()
		{
			now = unscaled = levelStart = 0;
			delta = 0f;
			frames = 0;
			inFixedStep = false;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}
}
