// Stand-in for the Unity engine's Screen: a few plain resolutions, the current size and the full-screen mode.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public RefreshRate refreshRateRatio { get; set; }
		public override string ToString() => width + " x " + height + " @ " + refreshRateRatio.value + "Hz";
	}

	public struct RefreshRate
	{
		public uint numerator;
		public uint denominator;
		public double value => denominator == 0 ? 0 : (double)numerator / denominator;
	}

	public enum FullScreenMode
	{
		ExclusiveFullScreen,
		FullScreenWindow,
		MaximizedWindow,
		Windowed,
	}

	public static class Screen
	{
		static readonly (int width, int height)[] Sizes = { (1280, 720), (1366, 768), (1600, 900), (1920, 1080), (2560, 1440) };

		/// <summary>
		/// Unity lists the monitor's supported modes; this stub always gives these five sizes at 60
		/// Hz.
		/// </summary>
		public static Resolution[] resolutions
		{
			get
			{
				var list = new Resolution[Sizes.Length];
				for (var i = 0; i < Sizes.Length; i++)
					list[i] = new Resolution { width = Sizes[i].width, height = Sizes[i].height, refreshRateRatio = Hz60 };
				return list;
			}
		}

		static readonly RefreshRate Hz60 = new RefreshRate { numerator = 60, denominator = 1 };

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

		public static bool fullScreen
		{
			get => fullScreenMode != FullScreenMode.Windowed;
			set => fullScreenMode = value ? (fullScreenMode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : fullScreenMode) : FullScreenMode.Windowed;
		}

		/// <summary>
		/// Unity applies the switch when the current frame ends; this stub changes width and height
		/// at once.
		/// </summary>
		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreenMode = fullscreenMode;
		}
	}
}
