// Stands in for the tables the game's server code charges and rewards by: the same price table ("gpt_config"), tool table
// ("gpt_item") and costume table ("gpt_costume") that the client reads from its asset bundles, here read from data/.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameServer
{
	static class ServerTables
	{
		static JObject s_Config;
		static JArray s_Items;
		static JObject s_Costumes;

		static JToken Read(string name)
		{
			TextAsset asset = Resources.ReadText(name);
			if (asset == null) throw new System.IO.FileNotFoundException("server table " + name + " is not in data/");
			return JToken.Parse(asset.text);
		}

		static JObject ConfigTable { get { return s_Config ?? (s_Config = (JObject)Read("gpt_config")); } }
		static JArray Items { get { return s_Items ?? (s_Items = (JArray)Read("gpt_item")); } }
		static JObject Costumes { get { return s_Costumes ?? (s_Costumes = (JObject)Read("gpt_costume")); } }

		// A price or amount of the config; 0 where the config has none.
		internal static int Config(string key)
		{
			JToken t = ConfigTable[key];
			return t == null ? 0 : (int)t;
		}

		// A price of the config's booster tables ("Item_Price_Gold" / "Item_Price_Diamond"); -1 for a name not sold.
		internal static int BoosterPrice(string table, string name)
		{
			JToken t = ConfigTable[table] == null ? null : ConfigTable[table][name];
			return t == null ? -1 : (int)t;
		}

		// The booster names the config sells.
		internal static IEnumerable<string> BoosterNames()
		{
			JObject prices = (JObject)ConfigTable["Item_Price_Gold"];
			if (prices == null) yield break;
			foreach (JProperty p in prices.Properties()) yield return p.Name;
		}

		// The tool table's row of an item id and rank, or null.
		internal static JObject Item(int itemId, int itemRank)
		{
			foreach (JObject row in Items)
				if ((int)row["itemId"] == itemId && (int)row["itemRank"] == itemRank) return row;
			return null;
		}

		// The ids of the tools at rank 1 (what boxes and levels give).
		internal static List<int> FirstRankItemIds()
		{
			List<int> ids = new List<int>();
			foreach (JObject row in Items)
				if ((int)row["itemRank"] == 1) ids.Add((int)row["itemId"]);
			return ids;
		}

		// Costume parts as the table names them: "Head", "Body", "Bag".
		internal static IEnumerable<string> CostumeParts()
		{
			foreach (JProperty p in Costumes.Properties()) yield return p.Name;
		}

		internal static JArray CostumeRows(string part) { return (JArray)Costumes[part]; }

		// The part and row of a costume id, or null.
		internal static JObject Costume(int id, out string part)
		{
			foreach (JProperty p in Costumes.Properties())
				foreach (JObject row in (JArray)p.Value)
					if ((int)row["id"] == id) { part = p.Name; return row; }
			part = null;
			return null;
		}
	}
}
