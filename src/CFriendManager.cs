using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;
using JsonOrg;

/// <summary>
/// The player's friends: those who play (with their game profile from the server, and the
/// game's own entry that the server sends as NPCInfo), those who can be invited, their ranking,
/// and the friend's tool chosen for the next level.
/// </summary>
public class CFriendManager
{
	static CFriendManager m_Instance = null;
	public static CFriendManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CFriendManager();
			}
			return m_Instance;
		}
	}

	public static Dictionary<string, CFriendInfoEx> m_mapFriendInfoEx = new Dictionary<string, CFriendInfoEx>();
	public static List<CFriendRank> m_lstFriendsRank = new List<CFriendRank>();
	public static List<CInvitableFriendInfo> m_lstInvitableFriendInfo = new List<CInvitableFriendInfo>();

	public static CFriendInfoEx m_SelectedFriendInfoEx;
	public static CFriendSlotInfo m_SelectedFriendSlotInfo;
	public static int m_SelectedFriendSlotNum;

	public static bool m_bFriendsInfoPrepared = false;

	public JsonObject m_FoundFriendInfo;
	public bool m_bKiiError = false;
	public bool b_InviteSuccess = false;

	public static bool IsConnectedAndPrepared
	{
		get { return CUserInfo.eLoginMode.Kakao == CUserInfo.Instance.LoginMode && m_bFriendsInfoPrepared; }
	}

	/// <summary>
	/// Takes the Kakao friends: those who play go into the friend map with their server profiles
	/// ("GetFriendData"), the others become invitable.
	/// </summary>
	public IEnumerator CoSetKakaoFriends(List<KakaoFriend> lstAppFriends, List<KakaoFriend> lstOthers)
	{
		m_lstInvitableFriendInfo.Clear();
		foreach(KakaoFriend friend in lstOthers)
		{
			CInvitableFriendInfo info = new CInvitableFriendInfo();
			info.id = friend.userId;
			info.name = friend.nickName;
			info.messageblock = friend.messageBlocked;
			info.supportedDevice = true;
			m_lstInvitableFriendInfo.Add(info);
		}

		List<string> ids = new List<string>();
		foreach(KakaoFriend friend in lstAppFriends)
		{
			CFriendInfoEx info = new CFriendInfoEx();
			info.id = friend.userId;
			info.name = friend.nickName;
			info.messageBlocked = friend.messageBlocked;
			m_mapFriendInfoEx[info.id] = info;
			ids.Add(info.id);
		}

		if(0 < ids.Count)
		{
			JsonObject joArg = new JsonObject();
			joArg.Put("list", JsonConvert.SerializeObject(ids));
			yield return CServerManager.Instance.StartCoroutine(CServerManager.Instance.CoGetFriendData(joArg));

			// Friends the server does not know yet keep their Kakao details only.
			if(CServerManager.Instance.GetFriendDataResult)
			{
				ProcessReceivedFriendsInfo(m_FoundFriendInfo);
			}
		}

		RefreshFriendsRank();
		m_bFriendsInfoPrepared = true;
	}

	/// <summary>
	/// Reads friends' game profiles keyed by id ({id: {UserInfo, LevelInfo, SlotInfo, costumeInfo,
	/// name}}, each part optional) into the friend map.
	/// </summary>
	public static bool ProcessReceivedFriendsInfo(JsonObject joFriends)
	{
		JsonArray names = joFriends.Names();
		for(int i = 0; i < names.Length(); i++)
		{
			string id = names.GetString(i);
			JsonObject jo = joFriends.GetJsonObject(id);

			CFriendInfoEx info;
			if(!m_mapFriendInfoEx.TryGetValue(id, out info))
			{
				info = new CFriendInfoEx();
				info.id = id;
				info.name = jo.Has("name") ? jo.GetString("name") : id;
				m_mapFriendInfoEx[id] = info;
			}

			if(jo.Has("UserInfo"))
			{
				info.exp = jo.GetJsonObject("UserInfo").GetInt("UserExp");
			}

			if(jo.Has("LevelInfo"))
			{
				JsonObject joLevel = jo.GetJsonObject("LevelInfo");
				info.lastComplete = joLevel.GetInt("lastComplete");
				info.lastOpen = joLevel.GetInt("lastOpen");
				JsonObject joScores = joLevel.GetJsonObject("Scores");
				JsonArray levels = joScores.Names();
				info.Scores.Clear();
				for(int j = 0; j < levels.Length(); j++)
				{
					info.Scores[int.Parse(levels.GetString(j))] = joScores.GetJsonObject(levels.GetString(j)).GetInt("Score");
				}
			}

			// Slots 1..3 are the ones a friend lends (slot 0 holds the gold finger).
			if(jo.Has("SlotInfo"))
			{
				JsonObject joSlots = jo.GetJsonObject("SlotInfo");
				info.slotData.Clear();
				for(int iSlot = 1; iSlot < 4; iSlot++)
				{
					if(joSlots.Has("slot" + iSlot))
					{
						info.slotData[iSlot] = JsonConvert.DeserializeObject<CFriendSlotInfo>(joSlots.GetJsonObject("slot" + iSlot).ToString());
					}
				}
			}

			if(jo.Has("costumeInfo"))
			{
				CCharacterCostume costume = JsonConvert.DeserializeObject<CCharacterCostume>(jo.GetString("costumeInfo"));
				info.costumeHead = costume.Head.inUsed;
				info.costumeBody = costume.Body.inUsed;
				info.costumeBag = costume.Bag.inUsed;
			}
		}

		RefreshFriendsRank();
		return 0 < names.Length();
	}

	// The friends by the level they reached, then by exp.
	static void RefreshFriendsRank()
	{
		List<CFriendInfoEx> friends = new List<CFriendInfoEx>(m_mapFriendInfoEx.Values);
		friends.Sort((a, b) => (a.lastComplete != b.lastComplete) ? b.lastComplete.CompareTo(a.lastComplete) : b.exp.CompareTo(a.exp));

		m_lstFriendsRank.Clear();
		foreach(CFriendInfoEx info in friends)
		{
			CFriendRank rank = new CFriendRank();
			rank.id = info.id;
			rank.level = info.lastComplete;
			m_lstFriendsRank.Add(rank);
		}
	}

	/// <summary>
	/// The scores of a level, best first: the player's own ("me") and the friends who played it.
	/// </summary>
	public static bool GetFriendLevelRank(int iLevelNo, out List<CFriendLevelRank> lstFriendLevelRank)
	{
		lstFriendLevelRank = new List<CFriendLevelRank>();

		CLevelCompleteInfo myInfo;
		if(CUserInfo.Instance.m_mapLevelCompleteInfo.TryGetValue(iLevelNo, out myInfo) && null != myInfo)
		{
			CFriendLevelRank me = new CFriendLevelRank();
			me.id = "me";
			me.score = myInfo.score;
			lstFriendLevelRank.Add(me);
		}

		foreach(CFriendInfoEx info in m_mapFriendInfoEx.Values)
		{
			int iScore;
			if(info.Scores.TryGetValue(iLevelNo, out iScore))
			{
				CFriendLevelRank rank = new CFriendLevelRank();
				rank.id = info.id;
				rank.score = iScore;
				lstFriendLevelRank.Add(rank);
			}
		}

		lstFriendLevelRank.Sort((a, b) => b.score.CompareTo(a.score));
		return 0 < lstFriendLevelRank.Count;
	}

	/// <summary>
	/// The friend with the most exp among those whose last completed level is this one.
	/// </summary>
	public static bool GetTopFriendInfoExLevel(int iLevelNo, out CFriendInfoEx friendInfoEx)
	{
		friendInfoEx = null;
		foreach(CFriendInfoEx info in m_mapFriendInfoEx.Values)
		{
			if(iLevelNo == info.lastComplete && (null == friendInfoEx || friendInfoEx.exp < info.exp))
			{
				friendInfoEx = info;
			}
		}
		return null != friendInfoEx;
	}

	/// <summary>
	/// Sends a Kakao invite to each friend; b_InviteSuccess tells whether every one was sent.
	/// </summary>
	public IEnumerator CoInviteFriend(string[] ids)
	{
		b_InviteSuccess = true;
		foreach(string id in ids)
		{
			yield return CKakaoManager.Instance.StartCoroutine(CKakaoManager.Instance.KakaoInviteMessage(CKakaoManager.Invite, id, KakaoLocalUser.Instance.nickName));
			if(!CKakaoManager.Instance.m_bSendLinkGameMessagComplete)
			{
				b_InviteSuccess = false;
			}
		}
	}

	/// <summary>
	/// Turns the game messages loaded from Kakao into the inbox (CUserInfo.m_UserMessage); those from someone who is no
	/// longer a friend are left out.
	/// </summary>
	public IEnumerator CoProcessGameRequests()
	{
		CUserInfo.Instance.m_UserMessage.Clear();
		foreach(KakaoMessage kakaoMessage in CKakaoManager.Instance.m_lstKakaoMessage)
		{
			if(false == m_mapFriendInfoEx.ContainsKey(kakaoMessage.senderId))
				continue;
			CMessage message = new CMessage();
			message.messageId = kakaoMessage.messageId;
			message.sendId = kakaoMessage.senderId;
			message.sendName = kakaoMessage.senderNickName;
			message.sendContents = kakaoMessage.message;
			message.sendTime = kakaoMessage.sentAt;
			CUserInfo.Instance.m_UserMessage.Add(message);
		}
		yield break;
	}

	// Friends keep no changes for the server: hearts and invites go through Kakao and "FriendInvite".
	public void AppendServerUpdateData(ref JsonObject jo)
	{
	}

	public void ClearServerUpdateData()
	{
	}
}
