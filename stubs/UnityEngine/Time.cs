// Stand-in for UnityEngine.Time (Unity engine): simulated time, a fixed step of 1/30 s per frame.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		internal static double timeD;
		static double realTime;

		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get { return Step; } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			timeD += (double)Step;
			realTime += Step;
		}

		internal static void Reset()
		{
			frameCount = 0;
			timeD = 0;
			realTime = 0;
		}
	}
}
