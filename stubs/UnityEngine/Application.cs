// Stand-in for the Unity engine's Application: paths, version, platform, focus, quit.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		static string _persistentDataPath;
		static string _version;

		// A per-user folder unless set (tests and tries point it at a temporary folder).
		public static string persistentDataPath
		{
			get => _persistentDataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
			set => _persistentDataPath = value;
		}

		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
		public static string version => _version ??= ReadVersion();
		/// <summary>
		/// Fixed here, unlike Unity, which returns the product name set in the player settings.
		/// </summary>
		public static string productName => "Game";
		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isFocused { get; internal set; } = true;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always English here, unlike Unity, which reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;

		internal static bool QuitRequested;

		// As the engine does on quit, the prefs are written to disk.
		public static void Quit()
		{
			QuitRequested = true;
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		// The Game assembly's informational version (its build file's <Version>), without a source-revision suffix.
		static string ReadVersion()
		{
			Assembly game = null;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				if (a.GetName().Name == "Game")
					game = a;
			try
			{
				game ??= Assembly.Load("Game");
			}
			catch (IOException)
			{
			}
			var info = (game ?? Assembly.GetEntryAssembly())?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "0.0.0";
			var plus = info.IndexOf('+');
			return plus >= 0 ? info.Substring(0, plus) : info;
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
	}
}
