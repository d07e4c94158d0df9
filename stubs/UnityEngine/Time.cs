// Stand-in for the Unity engine's Time: scaled and unscaled clocks advanced by the stand-in's frame loop.
namespace UnityEngine
{
	public static class Time
	{
		static float _deltaTime;

		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float deltaTime { get => InFixedStep ? fixedDeltaTime : _deltaTime; internal set => _deltaTime = value; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		/// <summary>
		/// Here this is the frame's unscaled time and stays fixed within a frame. In Unity it reads
		/// the real clock at each call.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - LevelLoadTime;
		public static int frameCount { get; internal set; }

		internal static float LevelLoadTime;
		internal static bool InFixedStep;

		internal static void Reset()
		{
			time = unscaledTime = fixedTime = LevelLoadTime = 0f;
			_deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
			InFixedStep = false;
		}
	}
}
