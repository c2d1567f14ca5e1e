// Stands in for the Kakao SDK's friend and game-message records, and keeps what the game sent.
using System.Collections.Generic;

public class KakaoFriend
{
	public string userId;
	public string nickName;
	public bool appRegistered;		// plays the game (a friend); false: one to invite
	public bool messageBlocked;
}

public class KakaoMessage
{
	public string messageId;
	public string senderId;
	public string senderNickName;
	public string message;
	public long sentAt;				// ms since 1970
}

public class KakaoSentMessage
{
	public string templateId;
	public string receiverId;
	public Dictionary<string, string> args;
}
