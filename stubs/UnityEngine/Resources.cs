// Stands in for UnityEngine.Resources, AssetBundle and WWW: text assets are files in data/; anything else is a blank placeholder.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_Dir;

		// data/ of the repo: GAME_DATA, else the first data/ found walking up from the working folder or the program's folder.
		public static string DataDir
		{
			get
			{
				if (s_Dir != null) return s_Dir;
				s_Dir = Environment.GetEnvironmentVariable("GAME_DATA");
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); s_Dir == null && d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "data")) && Directory.Exists(Path.Combine(d.FullName, "src"))) s_Dir = Path.Combine(d.FullName, "data");
				return s_Dir;
			}
			set { s_Dir = value; }
		}

		internal static TextAsset ReadText(string name)
		{
			string dir = DataDir;
			if (dir == null) return null;
			foreach (string ext in new[] { "", ".json", ".txt", ".bytes" })
			{
				string p = Path.Combine(dir, name + ext);
				if (File.Exists(p)) return new TextAsset(File.ReadAllText(p)) { name = Path.GetFileName(name) };
			}
			return null;
		}
		internal static Object Get(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				TextAsset t = ReadText(path) ?? ReadText(name);
				if (t != null || type == typeof(TextAsset)) return t;
				type = typeof(GameObject);
			}
			return Engine.MakeBlank(type, name, null);
		}

		public static Object Load(string path) { return Get(path, typeof(Object)); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
	}

	public class AssetBundle : Object
	{
		public bool Contains(string name) { return Resources.ReadText(name) != null; }
		public T LoadAsset<T>(string name) where T : Object { return (T)Resources.Get(name, typeof(T)); }
	}

	// A download that takes Seconds of simulated time: a bundle whose text assets are the files of data/.
	public class WWW
	{
		const float Seconds = 0.15f;
		readonly string m_Url;
		readonly float m_Start = Time.realtimeSinceStartup;
		public WWW(string url) { m_Url = url; }
		public bool isDone { get { return progress >= 1f; } }
		public float progress { get { return Mathf.Clamp01((Time.realtimeSinceStartup - m_Start + 1e-4f) / Seconds); } }
		public string error { get { return null; } }
		public AssetBundle assetBundle { get { return new AssetBundle { name = Path.GetFileName(m_Url) }; } }
	}
}
