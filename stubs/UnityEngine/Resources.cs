// Stands in for UnityEngine.Resources, AssetBundle and WWW: text assets are files in data/; anything else is a blank placeholder.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_Dir;

		// The data folder: GAME_DATA, else what the host sets (data/ of the repo).
		public static string DataDir
		{
			get { return s_Dir ?? (s_Dir = Environment.GetEnvironmentVariable("GAME_DATA")); }
			set { s_Dir = value; }
		}

		// A text asset is the file <name>.txt of the data folder.
		internal static TextAsset ReadText(string name)
		{
			string p = DataDir == null ? null : Path.Combine(DataDir, name + ".txt");
			return p != null && File.Exists(p) ? new TextAsset(File.ReadAllText(p)) { name = Path.GetFileName(name) } : null;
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
