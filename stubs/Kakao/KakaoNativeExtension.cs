// Stands in for the Kakao SDK (sign-in, friends, game messages): one local player signs in; no token is cached until then,
// so a new run starts as a guest. Friends and received messages come from the JSON file named by KAKAO_FRIENDS_FILE
// ({"friends": [KakaoFriend...], "messages": [KakaoMessage...]}; none when unset; its "players" are for the GameServer
// stand-in). What the game sends is kept in SentMessages and printed on standard output. Callbacks run before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

public static class KakaoNativeExtension
{
	public const int K_NOT_SIGNED_IN = -1;
	public const int K_NOT_FOUND = -2;
	public const int K_BLOCKED_SENDER = -16;

	const string LocalUserId = "100000001";
	const string LocalNickName = "Player";

	static bool s_Token;
	static List<KakaoFriend> s_Friends = new List<KakaoFriend>();
	static List<KakaoMessage> s_Inbox = new List<KakaoMessage>();

	public static readonly List<KakaoSentMessage> SentMessages = new List<KakaoSentMessage>();

	public static bool hasValidTokenCache() { return s_Token; }

	public static void Init(Action onSuccess)
	{
		onSuccess();
	}

	// Signs in the local player and reads its friends and messages.
	public static void Login(Action onSuccess, Action<int, string> onError)
	{
		s_Friends = new List<KakaoFriend>();
		s_Inbox = new List<KakaoMessage>();
		string file = Environment.GetEnvironmentVariable("KAKAO_FRIENDS_FILE");
		if (!string.IsNullOrEmpty(file))
		{
			JObject social = JObject.Parse(File.ReadAllText(file));
			if (social["friends"] != null) s_Friends = social["friends"].ToObject<List<KakaoFriend>>();
			if (social["messages"] != null) s_Inbox = social["messages"].ToObject<List<KakaoMessage>>();
		}
		s_Token = true;
		FillLocalUser();
		onSuccess();
	}

	static void FillLocalUser()
	{
		KakaoLocalUser.Instance.userId = LocalUserId;
		KakaoLocalUser.Instance.nickName = LocalNickName;
	}

	static bool SignedIn(Action<int, string> onError)
	{
		if (!s_Token) onError(K_NOT_SIGNED_IN, "not signed in");
		return s_Token;
	}

	public static void LocalUser(Action onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		FillLocalUser();
		onSuccess();
	}

	// The friends who play (appFriends) and those who can be invited.
	public static void Friends(Action<List<KakaoFriend>, List<KakaoFriend>> onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		onSuccess(s_Friends.FindAll(f => f.appRegistered), s_Friends.FindAll(f => !f.appRegistered));
	}

	public static void SendMessage(string templateId, string receiverId, Dictionary<string, string> args, Action onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		KakaoFriend friend = s_Friends.Find(f => f.userId == receiverId);
		if (friend == null) { onError(K_NOT_FOUND, "not a friend: " + receiverId); return; }
		if (friend.messageBlocked) { onError(K_BLOCKED_SENDER, "the receiver blocks messages"); return; }

		SentMessages.Add(new KakaoSentMessage { templateId = templateId, receiverId = receiverId, args = args });
		List<string> parts = new List<string>();
		if (args != null) foreach (KeyValuePair<string, string> a in args) parts.Add(a.Key + "=" + a.Value);
		Console.WriteLine("[kakao] message " + templateId + " to " + receiverId + " (" + friend.nickName + "): " + string.Join(", ", parts));
		onSuccess();
	}

	// The messages received and not yet accepted.
	public static void LoadMessages(Action<List<KakaoMessage>> onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		onSuccess(new List<KakaoMessage>(s_Inbox));
	}

	public static void AcceptMessage(string messageId, Action onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		if (s_Inbox.RemoveAll(m => m.messageId == messageId) == 0) { onError(K_NOT_FOUND, "no message " + messageId); return; }
		onSuccess();
	}

	// Whether the local player refuses game messages.
	public static void SetMessageBlock(bool block, Action onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		KakaoLocalUser.Instance.messageBlocked = block;
		onSuccess();
	}

	public static void Logout(Action onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		s_Token = false;
		onSuccess();
	}

	// Leaves the app: signed out, the local player's details cleared.
	public static void Unregister(Action onSuccess, Action<int, string> onError)
	{
		if (!SignedIn(onError)) return;
		s_Token = false;
		KakaoLocalUser.Instance.userId = "";
		KakaoLocalUser.Instance.nickName = "";
		KakaoLocalUser.Instance.messageBlocked = false;
		onSuccess();
	}
}
