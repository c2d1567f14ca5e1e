// Stands in for the JsonOrg JSON library that ships with the Kii SDK (a port of the Java org.json API):
// JsonObject, JsonArray and JsonException, backed by Newtonsoft.Json tokens.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonOrg
{
	public class JsonException : Exception
	{
		public JsonException(string message) : base(message) { }
	}

	public class JsonObject
	{
		internal readonly JObject m_Obj;

		public JsonObject() { m_Obj = new JObject(); }
		internal JsonObject(JObject obj) { m_Obj = obj; }

		public JsonObject Put(string key, string value)
		{
			if (value == null) m_Obj.Remove(key);
			else m_Obj[key] = value;
			return this;
		}
		public JsonObject Put(string key, int value) { m_Obj[key] = value; return this; }

		JToken Get(string key)
		{
			JToken t;
			if (key == null || !m_Obj.TryGetValue(key, out t)) throw new JsonException("JSONObject[\"" + key + "\"] not found.");
			return t;
		}

		// A string value as it is; any other value as its JSON text.
		public string GetString(string key) { return JsonText.Of(Get(key)); }
		public int GetInt(string key) { return (int)JsonText.Long(Get(key), "JSONObject[\"" + key + "\"]"); }
		public long GetLong(string key) { return JsonText.Long(Get(key), "JSONObject[\"" + key + "\"]"); }

		public JsonObject GetJsonObject(string key)
		{
			JObject o = Get(key) as JObject;
			if (o == null) throw new JsonException("JSONObject[\"" + key + "\"] is not a JSONObject.");
			return new JsonObject(o);
		}

		public bool Has(string key) { return key != null && m_Obj.ContainsKey(key); }
		public int Length() { return m_Obj.Count; }

		public JsonArray Names()
		{
			List<string> names = new List<string>();
			foreach (JProperty p in m_Obj.Properties()) names.Add(p.Name);
			return new JsonArray(names);
		}

		public override string ToString() { return m_Obj.ToString(Formatting.None); }
	}

	// Only the names of an object's keys come as an array here.
	public class JsonArray
	{
		readonly List<string> m_Values;

		internal JsonArray(List<string> values) { m_Values = values; }

		public int Length() { return m_Values.Count; }
		public string GetString(int index) { return m_Values[index]; }
	}

	static class JsonText
	{
		internal static string Of(JToken t)
		{
			return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
		}

		internal static double Number(JToken t, string what)
		{
			if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return (double)t;
			double d;
			if (t.Type == JTokenType.String && double.TryParse((string)t, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
			throw new JsonException(what + " is not a number.");
		}

		internal static long Long(JToken t, string what)
		{
			return t.Type == JTokenType.Integer ? (long)t : (long)Number(t, what);
		}
	}
}
