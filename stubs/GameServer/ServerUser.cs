// Stands in for a user record of the game's server code (a Kii user with the game's fields): the profile the client reads
// back (UserInfo, LevelInfo, ItemInfo, SlotInfo, costumeInfo) and the changes the client sends along with its calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	internal class ServerUser
	{
		internal const int HeartFull = 5;					// the client refills and shows up to 5 hearts
		internal const long HeartRechargeTerm = 1800000;	// one heart each 30 minutes, as the client counts
		internal const int BagSize = 60;					// 15 rows of 4, as the client's inventory holds
		internal const int SlotCount = 4;

		internal class Item
		{
			public int itemIndex;
			public int itemId;
			public int itemRank;
			public int inUse;
			public int identified;
		}

		internal class Slot
		{
			public int open;
			public int ItemIndex = -1;
			public int ItemCode;
			public int ItemRank;
			public int InUse;
		}

		public readonly string Id;
		public string Username { get; internal set; }
		internal string Password;
		internal readonly string AccessToken;

		internal int Gold;
		internal int Diamond;
		internal int Heart;
		internal long HeartFinalChangeTime;
		internal int UserExp;
		internal int RewardFloorNo;
		internal int LobbyFlag;
		internal bool HasLobbyFlag;
		internal bool BFI;
		internal bool BFI50;

		internal int LastComplete;
		internal int LastOpen;
		internal readonly SortedDictionary<int, int[]> Scores = new SortedDictionary<int, int[]>();	// level -> { score, stars }

		internal readonly List<Item> Items = new List<Item>();
		internal readonly Dictionary<string, int> Boosters = new Dictionary<string, int>();
		internal readonly Slot[] Slots = new Slot[SlotCount];
		internal readonly JObject Costume = new JObject();
		internal readonly HashSet<string> Invited = new HashSet<string>();
		internal readonly HashSet<string> Coupons = new HashSet<string>();	// the coupon codes used

		// A new user starts with the client's defaults of CServerSet, two open tool slots, none of each booster the config
		// sells, and the free costume of each part.
		internal ServerUser(string id, string accessToken, long now)
		{
			Id = id;
			AccessToken = accessToken;
			Gold = ServerSetDefault("m_DefaultGold");
			Diamond = ServerSetDefault("m_DefaultDiamond");
			Heart = ServerSetDefault("m_DefaultHeart");
			UserExp = ServerSetDefault("m_DefaultUserRankExp");
			HeartFinalChangeTime = now;

			for (int i = 0; i < SlotCount; i++) Slots[i] = new Slot { open = i < 2 ? 1 : 0 };
			foreach (string name in ServerTables.BoosterNames()) Boosters[name] = 0;
			foreach (string part in ServerTables.CostumeParts())
			{
				JArray has = new JArray();
				foreach (JObject row in ServerTables.CostumeRows(part))
					if ((int)row["price"] == 0) has.Add((int)row["id"]);
				Costume[part] = new JObject { ["inUsed"] = has.Count > 0 ? has[0] : 0, ["has"] = has };
			}
		}

		// CServerSet lives in the game's assembly, which the stand-ins cannot reference.
		static int ServerSetDefault(string field)
		{
			Type type = Type.GetType("CServerSet, Game");
			FieldInfo f = type == null ? null : type.GetField(field, BindingFlags.Public | BindingFlags.Static);
			return f == null ? 0 : Convert.ToInt32(f.GetValue(null));
		}

		internal void RefillHearts(long now)
		{
			if (Heart >= HeartFull) return;
			long n = (now - HeartFinalChangeTime) / HeartRechargeTerm;
			if (n <= 0) return;
			Heart = (int)Math.Min(HeartFull, Heart + n);
			HeartFinalChangeTime += n * HeartRechargeTerm;
		}

		internal void SpendHeart(long now)
		{
			if (Heart >= HeartFull) HeartFinalChangeTime = now;
			Heart--;
		}

		// Takes the price, or tells which one is short.
		internal string Spend(int gold, int diamond)
		{
			if (Gold < gold) return "gold shortage";
			if (Diamond < diamond) return "diamond shortage";
			Gold -= gold;
			Diamond -= diamond;
			return null;
		}

		internal Item FindItem(int itemIndex)
		{
			return Items.Find(x => x.itemIndex == itemIndex);
		}

		// In use: sitting in a tool slot.
		internal bool Equipped(Item item)
		{
			return Array.Exists(Slots, s => s.ItemIndex == item.itemIndex);
		}

		// A new tool in the bag at the index after the last; null when the bag is full.
		internal Item AddItem(int itemId, int itemRank)
		{
			if (Items.Count >= BagSize) return null;
			Item item = new Item { itemIndex = Items.Count == 0 ? 0 : Items.Max(x => x.itemIndex) + 1, itemId = itemId, itemRank = itemRank };
			Items.Add(item);
			return item;
		}

		// Takes a tool out of the bag and out of its slot; the other tools keep their indexes (the client re-shows a tool
		// by its index after an upgrade).
		internal void RemoveItem(Item item)
		{
			Items.Remove(item);
			foreach (Slot slot in Slots)
				if (slot.ItemIndex == item.itemIndex) { slot.ItemIndex = -1; slot.ItemCode = 0; slot.ItemRank = 0; slot.InUse = 0; }
		}

		// The pending fields that set a state: sending them twice does no harm.
		internal void ApplySettings(JObject args)
		{
			if (args["RewardFloorNo"] != null) RewardFloorNo = (int)args["RewardFloorNo"];
			if (args["LobbyFlag"] != null) { LobbyFlag = (int)args["LobbyFlag"]; HasLobbyFlag = true; }

			if (args["ItemData"] != null)
				foreach (Item sent in JsonConvert.DeserializeObject<List<Item>>((string)args["ItemData"]))
				{
					Item item = FindItem(sent.itemIndex);
					if (item != null) item.identified = sent.identified;
				}

			if (args["ToolSlot"] != null)
				foreach (JObject sent in JArray.Parse((string)args["ToolSlot"]))
				{
					int index = (int)sent["slotIndex"];
					if (index < 0 || index >= SlotCount || Slots[index].open == 0) continue;
					Item item = FindItem((int)sent["itemIndex"]);
					Slot slot = Slots[index];
					slot.ItemIndex = item == null ? -1 : item.itemIndex;
					slot.ItemCode = item == null ? 0 : item.itemId;
					slot.ItemRank = item == null ? 0 : item.itemRank;
					slot.InUse = item == null ? 0 : 1;
				}

			if (args["costumeInfo"] != null)
			{
				JObject sent = JObject.Parse((string)args["costumeInfo"]);
				foreach (JProperty part in Costume.Properties())
				{
					JToken worn = sent[part.Name] == null ? null : sent[part.Name]["inUsed"];
					if (worn != null && ((JArray)part.Value["has"]).Any(id => (int)id == (int)worn)) part.Value["inUsed"] = (int)worn;
				}
			}
		}

		// The "Heart" rewards among the pending ones.
		internal static int PendingHearts(JObject args)
		{
			int n = 0;
			if (args["rewardInfo"] != null)
				foreach (JToken tag in JArray.Parse((string)args["rewardInfo"]))
					if ((string)tag == "Heart") n++;
			return n;
		}

		// The pending fields that count something up or down: the caller applies them only where the client drops them
		// after the reply, so that a change sent again is not counted twice.
		internal void ApplyCounts(JObject args)
		{
			if (args["rewardInfo"] != null)
				foreach (JToken t in JArray.Parse((string)args["rewardInfo"]))
				{
					string tag = (string)t;
					if (tag == "Pot") Gold += 10;						// the client's pot coin
					else if (tag == "Heart") Heart++;
					else if (tag == "BFI") { BFI = true; Diamond += 10; }	// the client's best-friend invite rewards
					else if (tag == "BFI50") { BFI50 = true; Diamond += 50; }
					else if (tag.StartsWith("item:")) AddItem(int.Parse(tag.Substring(5)), 1);
				}

			if (args["UseBooster"] != null)
				foreach (KeyValuePair<string, int> used in JsonConvert.DeserializeObject<Dictionary<string, int>>((string)args["UseBooster"]))
				{
					int have;
					Boosters.TryGetValue(used.Key, out have);
					Boosters[used.Key] = Math.Max(0, have - used.Value);
				}
		}

		// The profile as CUserInfo.UpdateUserInfo reads it.
		internal JObject Payload(long now)
		{
			RefillHearts(now);

			JObject info = new JObject
			{
				["UserExp"] = UserExp,
				["Gold"] = Gold,
				["Diamond"] = Diamond,
				["Heart"] = Heart,
				["HeartFinalChangeTime"] = HeartFinalChangeTime,
				["RewardFloorNo"] = RewardFloorNo,
			};
			if (HasLobbyFlag) info["LobbyFlag"] = LobbyFlag;
			if (BFI) info["BFI"] = 1;
			if (BFI50) info["BFI50"] = 1;

			JObject scores = new JObject();
			foreach (KeyValuePair<int, int[]> s in Scores)
				scores[s.Key.ToString()] = new JObject { ["Score"] = s.Value[0], ["Stars"] = s.Value[1] };

			JObject items = new JObject();
			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].inUse = Equipped(Items[i]) ? 1 : 0;
				items[i.ToString()] = JObject.FromObject(Items[i]);
			}
			JObject itemInfo = new JObject { ["itemInfo"] = items };
			foreach (KeyValuePair<string, int> b in Boosters) itemInfo[b.Key] = b.Value;

			JObject slots = new JObject();
			for (int i = 0; i < SlotCount; i++) slots["slot" + i] = JObject.FromObject(Slots[i]);

			return new JObject
			{
				["UserInfo"] = info,
				["date"] = now.ToString(),
				["LevelInfo"] = new JObject { ["lastComplete"] = LastComplete, ["lastOpen"] = LastOpen, ["Scores"] = scores },
				["ItemInfo"] = itemInfo,
				["SlotInfo"] = slots,
				["costumeInfo"] = Costume.ToString(Formatting.None),
			};
		}
	}
}
