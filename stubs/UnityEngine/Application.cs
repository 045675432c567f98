// Stand-in for Unity's Application, SystemInfo and QualitySettings: levels (loaded at the end of the frame),
// the data folder (GAME_DATA_DIR, else ./data), platform, language; OpenURL and Quit are only recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		internal static string sLevelName = "";
		internal static int sLevel = -1;

		public static int targetFrameRate = -1;

		// What OpenURL was asked to open (nothing is opened) and whether Quit was called.
		public static List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;

		public static string loadedLevelName
		{
			get { return sLevelName; }
		}

		public static int loadedLevel
		{
			get { return sLevel; }
		}

		public static void LoadLevel(string name)
		{
			Engine.sPendingLevel = name;
		}

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static RuntimePlatform platform
		{
			get { return Engine.Platform; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return Engine.Language; }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
			OpenedUrls.Add(url);
		}

		public static void Quit()
		{
			QuitRequested = true;
			Engine.SendAll("OnApplicationQuit", null);
		}

		// The machine's language (its UI culture, as LANG sets it), as a device reports its own.
		static SystemLanguage DeviceLanguage()
		{
			SystemLanguage language;
			string name = System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
			return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
		}

		internal static void ResetAll()
		{
			sLevelName = "";
			sLevel = -1;
			targetFrameRate = -1;
			OpenedUrls.Clear();
			QuitRequested = false;
			Engine.Language = DeviceLanguage();
			Engine.Platform = RuntimePlatform.Android;
		}
	}

	public static partial class Engine
	{
		// The language Application.systemLanguage reports.
		public static SystemLanguage Language = SystemLanguage.Unknown;
		// The platform Application.platform reports.
		public static RuntimePlatform Platform = RuntimePlatform.Android;
	}

	public static class SystemInfo
	{
		public static int systemMemorySize
		{
			get { return 2048; }
		}
	}

	public static class QualitySettings
	{
		static int sLevel = 2;
		public static int vSyncCount = 1;

		public static int GetQualityLevel()
		{
			return sLevel;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			sLevel = index;
		}
	}
}
