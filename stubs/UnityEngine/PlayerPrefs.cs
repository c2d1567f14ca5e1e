// Stands in for UnityEngine.PlayerPrefs: key/value pairs kept in a JSON file (GAME_PREFS names it; default playerprefs.json here).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string s_Path;
		static Dictionary<string, string> s_Values;

		public static string FilePath
		{
			get { return s_Path ?? (s_Path = Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.GetFullPath("playerprefs.json")); }
			set { s_Path = value; s_Values = null; }
		}
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return s_Values;
			}
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Every set writes the whole file at once. Unity keeps changes in memory until Save or
		/// quitting.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
	}
}
