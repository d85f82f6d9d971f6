// Stand-in for UnityEngine.Application (Unity engine): scene loading through EngineHost's registered setups, OpenURL recorded and printed,
// persistentDataPath movable by a setting, an Android platform.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static List<string> openedURLs = new List<string>();
		public static string loadedLevelName = "";

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string version { get { return EngineHost.Version; } }

		// EngineHost.PersistentDataPath, else the env var UNITY_PERSISTENT_DATA_PATH, else ~/.solitaire-atlantis.
		public static string persistentDataPath
		{
			get
			{
				string path = EngineHost.PersistentDataPath;
				if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solitaire-atlantis");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) { EngineHost.LoadScene(name); }

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			EngineHost.Log("OpenURL " + url);
		}
	}

	// Stand-in for UnityEngine.Screen: the size is a setting (EngineHost.ScreenWidth/ScreenHeight).
	public static class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }
		public static int height { get { return EngineHost.ScreenHeight; } }
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	// Stand-in for UnityEngine.SystemInfo: a device identity; the unique id is kept in a file under persistentDataPath.
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless Android"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (headless)"; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (!string.IsNullOrEmpty(EngineHost.DeviceId)) return EngineHost.DeviceId;
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}
}
