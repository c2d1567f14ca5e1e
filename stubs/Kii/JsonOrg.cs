// Stands in for the JsonOrg JSON library that ships with the Kii SDK (a port of the Java org.json API):
// JsonObject, JsonArray and JsonException, backed by Newtonsoft.Json tokens.
using System;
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

		public JsonObject(string json)
		{
			try { m_Obj = JObject.Parse(json); }
			catch (JsonReaderException e) { throw new JsonException(e.Message); }
		}

		public JsonObject Put(string key, string value)
		{
			if (value == null) m_Obj.Remove(key);
			else m_Obj[key] = value;
			return this;
		}
		public JsonObject Put(string key, int value) { m_Obj[key] = value; return this; }
		public JsonObject Put(string key, long value) { m_Obj[key] = value; return this; }
		public JsonObject Put(string key, double value) { m_Obj[key] = value; return this; }
		public JsonObject Put(string key, bool value) { m_Obj[key] = value; return this; }
		public JsonObject Put(string key, JsonObject value) { if (value == null) m_Obj.Remove(key); else m_Obj[key] = value.m_Obj; return this; }
		public JsonObject Put(string key, JsonArray value) { if (value == null) m_Obj.Remove(key); else m_Obj[key] = value.m_Arr; return this; }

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
		public double GetDouble(string key) { return JsonText.Number(Get(key), "JSONObject[\"" + key + "\"]"); }
		public bool GetBoolean(string key) { return JsonText.Boolean(Get(key), "JSONObject[\"" + key + "\"]"); }

		public JsonObject GetJsonObject(string key)
		{
			JObject o = Get(key) as JObject;
			if (o == null) throw new JsonException("JSONObject[\"" + key + "\"] is not a JSONObject.");
			return new JsonObject(o);
		}

		public JsonArray GetJsonArray(string key)
		{
			JArray a = Get(key) as JArray;
			if (a == null) throw new JsonException("JSONObject[\"" + key + "\"] is not a JSONArray.");
			return new JsonArray(a);
		}

		public bool Has(string key) { return key != null && m_Obj.ContainsKey(key); }
		public int Length() { return m_Obj.Count; }

		public JsonArray Names()
		{
			JsonArray names = new JsonArray();
			foreach (JProperty p in m_Obj.Properties()) names.Put(p.Name);
			return names;
		}

		public override string ToString() { return m_Obj.ToString(Formatting.None); }
	}

	public class JsonArray
	{
		internal readonly JArray m_Arr;

		public JsonArray() { m_Arr = new JArray(); }
		internal JsonArray(JArray arr) { m_Arr = arr; }

		public JsonArray(string json)
		{
			try { m_Arr = JArray.Parse(json); }
			catch (JsonReaderException e) { throw new JsonException(e.Message); }
		}

		public JsonArray Put(string value) { m_Arr.Add(value); return this; }
		public JsonArray Put(int value) { m_Arr.Add(value); return this; }
		public JsonArray Put(long value) { m_Arr.Add(value); return this; }
		public JsonArray Put(JsonObject value) { m_Arr.Add(value.m_Obj); return this; }

		JToken Get(int index)
		{
			if (index < 0 || index >= m_Arr.Count) throw new JsonException("JSONArray[" + index + "] not found.");
			return m_Arr[index];
		}

		public int Length() { return m_Arr.Count; }
		public string GetString(int index) { return JsonText.Of(Get(index)); }
		public int GetInt(int index) { return (int)JsonText.Long(Get(index), "JSONArray[" + index + "]"); }
		public long GetLong(int index) { return JsonText.Long(Get(index), "JSONArray[" + index + "]"); }

		public JsonObject GetJsonObject(int index)
		{
			JObject o = Get(index) as JObject;
			if (o == null) throw new JsonException("JSONArray[" + index + "] is not a JSONObject.");
			return new JsonObject(o);
		}

		public override string ToString() { return m_Arr.ToString(Formatting.None); }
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

		internal static bool Boolean(JToken t, string what)
		{
			if (t.Type == JTokenType.Boolean) return (bool)t;
			if (t.Type == JTokenType.String && ((string)t == "true" || (string)t == "false")) return (string)t == "true";
			throw new JsonException(what + " is not a Boolean.");
		}
	}
}
