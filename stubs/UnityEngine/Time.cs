// Stand-in for UnityEngine.Time (Unity engine): simulated time, a fixed step of 1/30 s per frame.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		internal static double timeD;
		static double realTime;
		static float scale = 1f;

		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get { return Step * scale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get { return Step; } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static float timeSinceLevelLoad { get { return (float)(timeD - levelLoadTime); } }
		public static int frameCount { get; private set; }
		internal static double levelLoadTime;
		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance()
		{
			frameCount++;
			timeD += (double)Step * scale;
			realTime += Step;
		}

		internal static void Reset()
		{
			frameCount = 0;
			timeD = 0;
			realTime = 0;
			scale = 1f;
			levelLoadTime = 0;
		}
	}
}
