// Stands in for UnityEngine.Application (scene loading through the host's scene table, quit recorded, paths and version),
// SystemLanguage, GUIUtility's copy buffer and the Screen's size.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// The host fills these: the builder makes a scene's objects by name; the names give the build indexes.
		public static Action<string> SceneBuilder;
		public static string[] SceneNames = new string[0];

		public static bool quitRequested;
		public static string loadedLevelName = "";
		public static bool isPlaying { get { return !quitRequested; } }
		public static SystemLanguage systemLanguage = SystemLanguage.Korean;
		public static string version = "1.0";
		public static string persistentDataPath { get { string p = Path.Combine(Path.GetTempPath(), "game-data"); Directory.CreateDirectory(p); return p; } }

		static string s_Pending;
		static AsyncOperation s_PendingOp;

		public static void LoadLevel(int index) { LoadLevel(SceneNames[index]); }
		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			s_Pending = name;
			s_PendingOp = new AsyncOperation();
			return s_PendingOp;
		}

		// Builds a scene now: the old scene's objects go, those kept with DontDestroyOnLoad stay.
		public static void LoadNow(string name)
		{
			Engine.ClearScene();
			loadedLevelName = name;
			Debug.Log("[scene] " + name);
			if (SceneBuilder != null) SceneBuilder(name);
		}
		internal static void DoPendingLoad()
		{
			if (s_Pending == null) return;
			string name = s_Pending;
			AsyncOperation op = s_PendingOp;
			s_Pending = null;
			s_PendingOp = null;
			LoadNow(name);
			op.m_Done = true;
		}

		public static void Quit() { quitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("[open url] " + url); }

		internal static void Reset() { s_Pending = null; s_PendingOp = null; quitRequested = false; loadedLevelName = ""; }
	}

	public enum SystemLanguage { Korean, ChineseSimplified, ChineseTraditional }

	public static class GUIUtility
	{
		public static string systemCopyBuffer = "";
	}

	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
	}
}
