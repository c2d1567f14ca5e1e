/*
 * Wraps the Kakao native calls so callers can start one and then wait for it or poll it. Every
 * call passes OnKakaoError as its failure handler. The waiting methods clear the shared error with
 * ResetError, set their own completion flag false, start the call, then yield each frame until
 * that flag or m_bOnKakaoError is true. Results go to CUserInfo, CFriendManager and
 * m_lstKakaoMessage. All calls share one error slot, so a failure in one call can end another
 * call's wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JsonOrg;

/// <summary>
/// The game's side of the Kakao SDK: sign-in and the local player, friends, game messages
/// (hearts, requests, invites) and the account. Callers poll the completion and error flags.
/// </summary>
public class CKakaoManager : MonoBehaviour
{
	// Message templates
	public const string Invite = "Invite";
	public const string RequestHeart = "RequestHeart";
	public const string SendHeart = "SendHeart";
	public const string TreasureSend = "TreasureSend";

	/// <summary>
	/// Set only by the Instance getter, which puts it on a new GameObject that is kept across scene
	/// loads.
	/// </summary>
	private static CKakaoManager m_Instance = null;
	public static CKakaoManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				GameObject obj = new GameObject();
				m_Instance = obj.AddComponent<CKakaoManager>();
				obj.name = "(singleton) " + typeof(CKakaoManager).ToString();
				DontDestroyOnLoad(obj);
			}
			return m_Instance;
		}
	}

	public bool m_bOnLocalUserComplete = false;
	public bool m_bOnKakaoError = false;
	public int m_iKakaoErrorCode = 0;
	public string m_strKakaoErrorMessage = string.Empty;

	public bool m_bUnregisterComplete = false;
	public bool m_bSendLinkGameMessagComplete = false;
	public bool m_bKakaoMessageLoadComplete = false;

	public List<KakaoMessage> m_lstKakaoMessage = new List<KakaoMessage>();

	/// <summary>
	/// Runs before each request, because an error flag left true by an earlier failure would end
	/// the next wait loop on its first frame.
	/// </summary>
	void ResetError()
	{
		m_bOnKakaoError = false;
		m_iKakaoErrorCode = 0;
		m_strKakaoErrorMessage = string.Empty;
	}

	/// <summary>
	/// Only records the failure, so a caller must check m_bOnKakaoError after its wait ends to tell
	/// failure from success.
	/// </summary>
	void OnKakaoError(int iErrorCode, string strErrorMessage)
	{
		Debug.Log(string.Format("CKakaoManager : Error={0} {1}", iErrorCode, strErrorMessage));
		m_iKakaoErrorCode = iErrorCode;
		m_strKakaoErrorMessage = strErrorMessage;
		m_bOnKakaoError = true;
	}

	public void KakaoInit()
	{
		KakaoNativeExtension.Init(() => Debug.Log("CKakaoManager : KakaoInit"));
	}

	/// <summary>
	/// Signs in, reads the local player (LoginMode becomes Kakao) and names the game account by
	/// the Kakao id ("PseudoUserKakaoLink").
	/// </summary>
	public void KakaoLogin()
	{
		ResetError();
		// Both steps in the lambda run only after a successful sign-in; a failed sign-in goes to
		// OnKakaoError alone.
		KakaoNativeExtension.Login(() =>
		{
			KakaoUserInfoGet();

			JsonObject joArg = new JsonObject();
			joArg.Put("id", KakaoLocalUser.Instance.userId);
			StartCoroutine(CServerManager.Instance.CoKakaoPseudoUserLink(joArg));
		}, OnKakaoError);
	}

	public void KakaoUserInfoGet()
	{
		// Cleared first so a caller polling this flag waits for this read rather than seeing the
		// result of an earlier one.
		m_bOnLocalUserComplete = false;
		KakaoNativeExtension.LocalUser(() =>
		{
			CUserInfo.Instance.KakaoID = KakaoLocalUser.Instance.userId;
			CUserInfo.Instance.LoginMode = CUserInfo.eLoginMode.Kakao;
			m_bOnLocalUserComplete = true;
		}, OnKakaoError);
	}

	public void KakaoFriendInfoGet()
	{
		KakaoNativeExtension.Friends((lstAppFriends, lstOthers) =>
		{
			StartCoroutine(CFriendManager.Instance.CoSetKakaoFriends(lstAppFriends, lstOthers));
		}, OnKakaoError);
	}

	/// <summary>
	/// Turns receiving game messages off or on, then reads the local player again.
	/// </summary>
	public void KakaoMessageBlock()
	{
		ResetError();
		m_bOnLocalUserComplete = false;
		// Sends the opposite of the current messageBlocked value. On success it calls
		// KakaoUserInfoGet, so the new setting is read back and m_bOnLocalUserComplete turns true.
		KakaoNativeExtension.SetMessageBlock(!KakaoLocalUser.Instance.messageBlocked, KakaoUserInfoGet, OnKakaoError);
	}

	public IEnumerator KakaoLogout()
	{
		ResetError();
		bool bDone = false;
		// Logout has no public flag, so completion is a local variable captured by the lambda.
		KakaoNativeExtension.Logout(() => bDone = true, OnKakaoError);
		while(!bDone && !m_bOnKakaoError)
		{
			yield return null;
		}
	}

	public IEnumerator KakaoUnregister()
	{
		ResetError();
		m_bUnregisterComplete = false;
		KakaoNativeExtension.Unregister(() => m_bUnregisterComplete = true, OnKakaoError);
		while(!m_bUnregisterComplete && !m_bOnKakaoError)
		{
			yield return null;
		}
	}

	IEnumerator CoSendMessage(string strTemplateId, string strFriendId, Dictionary<string, string> args)
	{
		ResetError();
		m_bSendLinkGameMessagComplete = false;
		KakaoNativeExtension.SendMessage(strTemplateId, strFriendId, args, () => m_bSendLinkGameMessagComplete = true, OnKakaoError);
		while(!m_bSendLinkGameMessagComplete && !m_bOnKakaoError)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Not an iterator: the arguments are built at call time and CoSendMessage's enumerator is
	/// returned, so its ResetError runs only when that enumerator is first stepped. The count is
	/// sent as text, e.g. 3 becomes "3".
	/// </summary>
	public IEnumerator KakaoSendMessage(string strTemplateId, string strFriendId, string strSenderNick, string strMessage, int iCount = 0)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		args["sender"] = strSenderNick;
		args["message"] = strMessage;
		args["count"] = iCount.ToString();
		return CoSendMessage(strTemplateId, strFriendId, args);
	}

	public IEnumerator KakaoInviteMessage(string strTemplateId, string strFriendId, string strSenderNick)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		args["sender"] = strSenderNick;
		return CoSendMessage(strTemplateId, strFriendId, args);
	}

	public IEnumerator KakaoMessageLoad()
	{
		ResetError();
		m_bKakaoMessageLoadComplete = false;
		KakaoNativeExtension.LoadMessages((lstMessage) =>
		{
			m_lstKakaoMessage = lstMessage;
			m_bKakaoMessageLoadComplete = true;
		}, OnKakaoError);
		while(!m_bKakaoMessageLoadComplete && !m_bOnKakaoError)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Loads the game messages and puts them in the inbox.
	/// </summary>
	public IEnumerator CoReqKakaoMessageLoad()
	{
		yield return StartCoroutine(KakaoMessageLoad());
		// False here means the load ended through OnKakaoError, so the inbox step is skipped.
		if(m_bKakaoMessageLoadComplete)
		{
			yield return StartCoroutine(CFriendManager.Instance.CoProcessGameRequests());
		}
	}

	public void KakaoGameMessageAccept(string strMessageId)
	{
		KakaoNativeExtension.AcceptMessage(strMessageId, () => Debug.Log("CKakaoManager : accepted " + strMessageId), OnKakaoError);
	}
}
