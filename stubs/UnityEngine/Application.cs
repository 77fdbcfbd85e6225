// Stand-in for Unity's Application, QualitySettings and Screen (only what the game calls).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		// the product's fixed folder under the user's local application data (StandIn.PersistentDataPath moves it)
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(StandIn.PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PushAndPull")).FullName; }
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
