// Stand-in for Unity's Application, QualitySettings and Screen (only what the game calls).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string persistent;
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		// a folder under the system temp folder, made once per process
		public static string persistentDataPath
		{
			get { return persistent ?? (persistent = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PushAndPull-" + Environment.ProcessId)).FullName); }
		}
		public static int targetFrameRate { get; set; } = -1;
		public static void Quit() { StandIn.QuitRequested = true; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
