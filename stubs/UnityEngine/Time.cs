// Stand-in for Unity's Time: game time advances by a fixed step each frame (Engine.FrameStep), scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		static double sTime, sUnscaledTime;
		static float sDelta, sUnscaledDelta;
		static int sFrameCount;
		internal static bool sInFixed;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float time
		{
			get { return (float)sTime; }
		}

		public static float deltaTime
		{
			get { return sInFixed ? fixedDeltaTime : sDelta; }
		}

		public static float unscaledDeltaTime
		{
			get { return sUnscaledDelta; }
		}

		/// <summary>
		/// Sum of the frame steps, not wall-clock time as in Unity, so it does not move between
		/// frames.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return (float)sUnscaledTime; }
		}

		public static int frameCount
		{
			get { return sFrameCount; }
		}

		internal static void BeginFrame(float step)
		{
			sFrameCount++;
			double exact = System.Math.Round((double)step, 6);
			sUnscaledDelta = step;
			sUnscaledTime += exact;
			sDelta = step * timeScale;
			sTime += exact * System.Math.Round((double)timeScale, 6);
		}

		internal static void ResetAll()
		{
			sTime = sUnscaledTime = 0;
			sDelta = sUnscaledDelta = 0f;
			sFrameCount = 0;
			sInFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
