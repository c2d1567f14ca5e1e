// Stands in for the game's server code on Kii Cloud, run in-process by the Kii stand-in: its users are kept in memory for
// the run (or in the file that GAME_SERVER names), and each server function applies the plain effect its name and
// arguments state and answers the returnedValue the client reads (a profile object on success, a short text on a refusal).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using KiiCorp.Cloud.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GameServer
{
	internal static class ServerCode
	{
		// GAME_SERVER names a file that keeps the users from one run to the next, as the real server does; unset, they last
		// for the run.
		static readonly string s_File = Environment.GetEnvironmentVariable("GAME_SERVER");
		static readonly JsonSerializerSettings s_Json = new JsonSerializerSettings { ContractResolver = new AllFields(), ObjectCreationHandling = ObjectCreationHandling.Replace };
		static readonly List<ServerUser> s_Users = s_File != null && File.Exists(s_File)
			? JsonConvert.DeserializeObject<List<ServerUser>>(File.ReadAllText(s_File), s_Json) : new List<ServerUser>();

		internal static void Save()
		{
			if (s_File != null) File.WriteAllText(s_File, JsonConvert.SerializeObject(s_Users, s_Json));
		}

		class AllFields : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				return new List<MemberInfo>(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
			}

			protected override JsonObjectContract CreateObjectContract(Type t)
			{
				JsonObjectContract c = base.CreateObjectContract(t);
				c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				return c;
			}

			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
			{
				JsonProperty p = base.CreateProperty(m, ms);
				p.Readable = p.Writable = true;
				return p;
			}
		}
		static readonly Random s_Random = new Random(1);

		// The calls after whose reply the client drops its pending changes: only these take the changes that count up or
		// down (rewards, boosters used), so that a change the client sends again is not counted twice. The others take only
		// the changes that set a state. A level start refused for want of hearts takes no counts either.
		static readonly HashSet<string> s_DropPending = new HashSet<string>
		{
			"GoldPurchase", "InstantPurchase", "TreasureBoxPurchase", "CostumePurchase", "HeartPurchase", "OpenSlot",
			"DoUpdate", "LevelStart20150826", "LevelComplete", "CouponCheck", "RankHeartSendButtonClicked",
		};

		static long Now() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds; }

		internal static ServerUser FindByToken(string token)
		{
			return s_Users.Find(u => u.AccessToken == token);
		}

		internal static ServerUser FindByLogin(string username, string password)
		{
			return s_Users.Find(u => u.Username != null && u.Username == username && u.Password == password);
		}

		internal static void Delete(ServerUser user)
		{
			s_Users.Remove(user);
			Save();
		}

		// Runs a server function for the signed-in user (none for "PseudoUser") and gives its returnedValue.
		internal static JToken Execute(string name, ServerUser user, JObject args)
		{
			if (name == "PseudoUser")
			{
				ServerUser created = new ServerUser(Guid.NewGuid().ToString(), Guid.NewGuid().ToString("N"), Now());
				s_Users.Add(created);
				return new JObject { ["userID"] = created.Id, ["accessToken"] = created.AccessToken };
			}
			if (user == null || !s_Users.Contains(user)) throw new CloudException(401, "{\"errorCode\":\"UNAUTHORIZED\",\"message\":\"Sign in first\"}");

			long now = Now();
			user.RefillHearts(now);
			bool heartEmpty = name == "LevelStart20150826" && user.Heart + ServerUser.PendingHearts(args) <= 0;
			if (s_DropPending.Contains(name) && !heartEmpty) user.ApplyCounts(args);
			user.ApplySettings(args);

			switch (name)
			{
			case "DataVersionCheck":
				return WithDataVersion(user.Payload(now));

			case "IDCreate":
				if (!Link(user, (string)args["id"])) return "Linked Fail";
				return WithDataVersion(user.Payload(now));

			case "PseudoUserKakaoLink":
				if (!Link(user, (string)args["id"])) return "Linked Fail";
				return user.Payload(now);

			case "DoUpdate":
			case "DoGameStartUpdate":
				return user.Payload(now);

			case "ServerSave":
				return "success";

			case "GoldPurchase":
				return GoldPurchase(user, (int)args["PurchaseCount"], now);

			case "InstantPurchase":
				return InstantPurchase(user, (string)args["PurchaseName"], (string)args["Commodity"], now);

			case "TreasureBoxPurchase":
				return TreasureBoxPurchase(user, (int)args["itemId"], now);

			case "CostumePurchase":
				return CostumePurchase(user, (int)args["CostumeId"], now);

			case "HeartPurchase":
				return HeartPurchase(user, now);

			case "OpenSlot":
				return OpenSlot(user, (int)args["iType"], (int)args["slotNum"], now);

			case "ItemUpgrade20150826":
				return ItemUpgrade(user, JsonConvert.DeserializeObject<ServerUser.Item>((string)args["item"]), now);

			case "RetryLevel":
				return user.Spend(0, ServerTables.Config("Retry_Level_Price")) ?? "success";

			case "LevelStart20150826":
				if (heartEmpty) return "Heart Empty";
				user.LastOpen = Math.Max(user.LastOpen, (int)args["LevelNo"]);
				user.SpendHeart(now);
				return user.Payload(now);

			case "LevelComplete":
				return LevelComplete(user, args, now);

			case "CouponCheck":
				return CouponCheck(user, (string)args["CouponName"], now);

			case "Consume":
				return Consume(user, (string)args["productId"], (string)args["orderId"], now);

			case "FriendInvite":
				return FriendInvite(user, JsonConvert.DeserializeObject<List<string>>((string)args["list"]), now);

			case "GetFriendData":
				return GetFriendData(JsonConvert.DeserializeObject<List<string>>((string)args["list"]), now);

			case "RankHeartSendButtonClicked":
				ServerUser friend = s_Users.Find(u => u.Username != null && u.Username == (string)args["FriendUserName"]);
				if (friend != null) friend.Heart++;
				return "success";
			}
			throw new CloudException(404, "{\"errorCode\":\"ENTRY_NOT_FOUND\",\"message\":\"No server code entry " + name + "\"}");
		}

		// The data version and the addresses of the five asset bundles: names under data/, where the engine stand-in reads them;
		// and the game's own entry in the friend list.
		static JObject WithDataVersion(JObject payload)
		{
			payload["NPCInfo"] = new JObject { [NpcId] = Npc(Now()) };
			payload["dataVersion"] = new JObject
			{
				["Version"] = "1",
				["Maintenance"] = "0",
				["AssetBundle"] = new JObject
				{
					["Android"] = "data/Android",
					["lobbydata"] = "data/lobbydata",
					["costumedata"] = "data/costumedata",
					["itemdata"] = "data/itemdata",
					["gamedata"] = "data/gamedata",
				},
			};
			return payload;
		}

		// The game's own player in every friend list, under the key the client looks it up by: it lends the first three rank-1
		// tools after the gold finger, in slots 1 to 3.
		const string NpcId = "vellaren";
		static ServerUser s_Npc;
		static JObject Npc(long now)
		{
			if (s_Npc == null)
			{
				s_Npc = new ServerUser(NpcId, "", now) { Username = NpcId };
				List<int> ids = ServerTables.FirstRankItemIds();
				for (int i = 1; i < ServerUser.SlotCount; i++)
				{
					ServerUser.Item item = s_Npc.AddItem(ids[i], 1);
					s_Npc.Slots[i] = new ServerUser.Slot { open = 1, ItemIndex = item.itemIndex, ItemCode = item.itemId, ItemRank = 1, InUse = 1 };
				}
			}
			return s_Npc.Payload(now);
		}

		// Names the user by a Kakao id (its sign-in name and password from then on), unless another user has it.
		static bool Link(ServerUser user, string id)
		{
			if (string.IsNullOrEmpty(id) || s_Users.Exists(u => u != user && u.Username == id)) return false;
			user.Username = id;
			user.Password = id;
			return true;
		}

		// PurchaseCount packs of 1000 gold, each for the config's Gold_Price diamonds.
		static JToken GoldPurchase(ServerUser user, int count, long now)
		{
			if (count <= 0) return "error";
			string shortage = user.Spend(0, count * ServerTables.Config("Gold_Price"));
			if (shortage != null) return shortage;
			user.Gold += count * 1000;
			return user.Payload(now);
		}

		// One booster of the name, for gold ("Gold") or diamonds (any other commodity) at the config's price.
		static JToken InstantPurchase(ServerUser user, string name, string commodity, long now)
		{
			bool gold = commodity == "Gold";
			int price = ServerTables.BoosterPrice(gold ? "Item_Price_Gold" : "Item_Price_Diamond", name);
			if (price < 0) return "error";
			string shortage = gold ? user.Spend(price, 0) : user.Spend(0, price);
			if (shortage != null) return shortage;
			int have;
			user.Boosters.TryGetValue(name, out have);
			user.Boosters[name] = have + 1;
			return user.Payload(now);
		}

		// Box 11 for the config's TreasureBox_Price gold, box 12 for Old_TreasureBox_Price diamonds: a rank-1 tool drawn at random.
		static JToken TreasureBoxPurchase(ServerUser user, int boxId, long now)
		{
			if ((boxId != 11 && boxId != 12) || user.Items.Count >= ServerUser.BagSize) return "error";
			string shortage = boxId == 11 ? user.Spend(ServerTables.Config("TreasureBox_Price"), 0) : user.Spend(0, ServerTables.Config("Old_TreasureBox_Price"));
			if (shortage != null) return shortage;
			List<int> ids = ServerTables.FirstRankItemIds();
			ServerUser.Item item = user.AddItem(ids[s_Random.Next(ids.Count)], 1);
			JObject payload = user.Payload(now);
			payload["treasureBoxresult"] = JsonConvert.SerializeObject(item);
			return payload;
		}

		// A costume of the table at its price: above 100000 it is (price - 100000) diamonds, else gold.
		static JToken CostumePurchase(ServerUser user, int costumeId, long now)
		{
			string part;
			JObject row = ServerTables.Costume(costumeId, out part);
			if (row == null) return "error";
			JArray has = (JArray)user.Costume[part]["has"];
			foreach (JToken id in has)
				if ((int)id == costumeId) return "already owned";
			int price = (int)row["price"];
			string shortage = price > 100000 ? user.Spend(0, price - 100000) : user.Spend(price, 0);
			if (shortage != null) return shortage;
			has.Add(costumeId);
			return user.Payload(now);
		}

		// Fills the hearts for the config's Heart_Price diamonds.
		static JToken HeartPurchase(ServerUser user, long now)
		{
			user.RefillHearts(now);
			if (user.Heart >= ServerUser.HeartFull) return "heart full";
			string shortage = user.Spend(0, ServerTables.Config("Heart_Price"));
			if (shortage != null) return shortage;
			user.Heart = ServerUser.HeartFull;
			user.HeartFinalChangeTime = now;
			return user.Payload(now);
		}

		// Opens the third (slotNum 2) or fourth (slotNum 3) tool slot for gold (iType 1) or diamonds (iType 2).
		static JToken OpenSlot(ServerUser user, int type, int slotNum, long now)
		{
			if ((slotNum != 2 && slotNum != 3) || user.Slots[slotNum].open == 1 || (type != 1 && type != 2)) return "error";
			string price = "OpenSlot_" + (slotNum + 1) + "_Price_" + (type == 1 ? "Gold" : "Diamond");
			string shortage = type == 1 ? user.Spend(ServerTables.Config(price), 0) : user.Spend(0, ServerTables.Config(price));
			if (shortage != null) return shortage;
			user.Slots[slotNum].open = 1;
			return user.Payload(now);
		}

		// Raises a tool one rank for the next rank's upgradeGold and materials (upgradeItemN = id * 100 + rank, an unequipped
		// tool each); identified 99 is the tutorial's upgrade, which costs nothing.
		static JToken ItemUpgrade(ServerUser user, ServerUser.Item sent, long now)
		{
			ServerUser.Item item = user.FindItem(sent.itemIndex);
			JObject next = item == null ? null : ServerTables.Item(item.itemId, item.itemRank + 1);
			if (next == null) return "error";

			if (sent.identified != 99)
			{
				List<ServerUser.Item> materials = new List<ServerUser.Item>();
				foreach (string key in new[] { "upgradeItem1", "upgradeItem2", "upgradeItem3", "upgradeItem4" })
				{
					int code = (int)next[key];
					if (code == 0) continue;
					ServerUser.Item material = user.Items.Find(x => x != item && !materials.Contains(x) && !user.Equipped(x) && x.itemId == code / 100 && x.itemRank == code % 100);
					if (material == null) return "material shortage";
					materials.Add(material);
				}
				string shortage = user.Spend((int)next["upgradeGold"], 0);
				if (shortage != null) return shortage;
				foreach (ServerUser.Item material in materials) user.RemoveItem(material);
			}

			item.itemRank++;
			foreach (ServerUser.Slot slot in user.Slots)
				if (slot.ItemIndex == item.itemIndex) slot.ItemRank = item.itemRank;
			return user.Payload(now);
		}

		// Keeps the best score and stars, adds the gold and exp, opens the next level and gives a rank-1 tool for each box
		// found (the tool whose id the box carries as its rank, else one drawn at random).
		static JToken LevelComplete(ServerUser user, JObject args, long now)
		{
			int level = (int)args["levelId"];
			int[] best;
			if (!user.Scores.TryGetValue(level, out best)) user.Scores[level] = best = new int[2];
			best[0] = Math.Max(best[0], (int)args["score"]);
			best[1] = Math.Max(best[1], (int)args["stars"]);
			user.Gold += (int)args["gold"];
			user.UserExp += (int)args["LevelExp"];
			user.LastComplete = Math.Max(user.LastComplete, level);

			List<ServerUser.Item> given = new List<ServerUser.Item>();
			List<int> ids = ServerTables.FirstRankItemIds();
			foreach (ServerUser.Item box in JsonConvert.DeserializeObject<List<ServerUser.Item>>((string)args["items"]))
			{
				int id = ids.Contains(box.itemRank) ? box.itemRank : ids[s_Random.Next(ids.Count)];
				ServerUser.Item item = user.AddItem(id, 1);
				if (item != null) given.Add(item);
			}

			JObject payload = user.Payload(now);
			payload["resultLevelComplete"] = JsonConvert.SerializeObject(new { items = given });
			return payload;
		}

		// A code of the coupons file that GAME_COUPONS names ({"<code>": {"Gold", "Diamond", "Heart"}}; none by default), once
		// for each player: its gift is added to the player's own.
		static JToken CouponCheck(ServerUser user, string code, long now)
		{
			string file = Environment.GetEnvironmentVariable("GAME_COUPONS");
			JObject gift = string.IsNullOrEmpty(file) || code == null ? null : JObject.Parse(File.ReadAllText(file))[code] as JObject;
			if (gift == null) return "coupon not found";
			if (!user.Coupons.Add(code)) return "coupon used";
			user.Gold += (int?)gift["Gold"] ?? 0;
			user.Diamond += (int?)gift["Diamond"] ?? 0;
			user.Heart += (int?)gift["Heart"] ?? 0;
			return user.Payload(now);
		}

		// Credits a paid store order once: the diamonds are the count that ends the product id ("....<count>").
		static JToken Consume(ServerUser user, string productId, string orderId, long now)
		{
			int count;
			if (productId == null || !int.TryParse(productId.Substring(productId.LastIndexOf('.') + 1), out count)) return "error";
			if (!InAppStore.ConsumeOrder(orderId, productId)) return "receipt not valid";
			user.Diamond += count;
			return user.Payload(now);
		}

		// Records the invited ids; each id invited for the first time earns the config's Invite_Reward_Gold (none if unset).
		static JToken FriendInvite(ServerUser user, List<string> ids, long now)
		{
			foreach (string id in ids)
				if (user.Invited.Add(id)) user.Gold += ServerTables.Config("Invite_Reward_Gold");
			return user.Payload(now);
		}

		// The profiles of the users named by the ids, keyed by id, or of the other players; "not found" when none is known.
		static JToken GetFriendData(List<string> ids, long now)
		{
			JObject found = new JObject();
			JObject others = OtherPlayers();
			foreach (string id in ids)
			{
				ServerUser friend = s_Users.Find(u => u.Username != null && u.Username == id);
				if (friend != null) found[id] = friend.Payload(now);
				else if (others != null && others[id] != null) found[id] = others[id];
			}
			return found.Count > 0 ? (JToken)found : "not found";
		}

		// Players who are not users of this run, with the profiles this server keeps of them, keyed by Kakao id: the "players"
		// of the social file that the Kakao stand-in reads (KAKAO_FRIENDS_FILE), if any.
		static JObject OtherPlayers()
		{
			string file = Environment.GetEnvironmentVariable("KAKAO_FRIENDS_FILE");
			return string.IsNullOrEmpty(file) ? null : JObject.Parse(File.ReadAllText(file))["players"] as JObject;
		}
	}
}
