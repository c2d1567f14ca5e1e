/*
 * Drives one friend's entry in the lobby: it shows the friend's picture and costume sprites and
 * lets the player send that friend a heart. Awake caches the child objects by name. Assigning
 * FriendInfoEx then calls Refresh, which draws the entry from that info and LevelNo. A click
 * starts the heart-send coroutine. That coroutine asks for confirmation in a yes/no panel, sends
 * the message through the messaging manager, then either records the send time or shows an OK
 * panel with the error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CFriend_Lobby : MonoBehaviour {
	UI2DSprite			m_Picture;
	SpriteRenderer		m_Head;
	SpriteRenderer		m_Body;
	SpriteRenderer		m_Bag;
	Transform			m_Speak;
	Transform			m_Heart;
	Transform			m_Invite;

	/// <summary>
	/// Zero makes Refresh deactivate the object, so set LevelNo before assigning FriendInfoEx.
	/// </summary>
	int					m_iLevelNo = 0;
	bool				m_bInvite = false;
	public bool Invite {
		get {return m_bInvite;}
		set {m_bInvite = value;}
	}

	CFriendInfoEx m_Infoex;

	void	Awake() {
		// Each lookup depends on the exact child names; if a child is missing, FindChild returns
		// null and the chained call throws.
		m_Picture	= transform.FindChild("PictureEG").FindChild("Picture").GetComponent<UI2DSprite>();
		m_Head		= transform.FindChild("Head").GetComponent<SpriteRenderer>();
		m_Body		= transform.FindChild("Body").GetComponent<SpriteRenderer>();
		m_Bag		= transform.FindChild("Bag").GetComponent<SpriteRenderer>();
		m_Speak		= transform.FindChild("Speak");
		m_Heart		= m_Speak.FindChild("Heart");
		m_Invite	= m_Speak.FindChild("Invite");
	}

	public int LevelNo {
		get {return m_iLevelNo;}
		set {m_iLevelNo= value;}
	}

	public CFriendInfoEx FriendInfoEx {
		get {return m_Infoex;}
		// Assigning the info redraws the entry at once, using whatever LevelNo holds at that
		// moment.
		set {m_Infoex = value; Refresh();}
	}

	public void Refresh() {
		// The object is deactivated if there is no info or the level is zero.
		if (null == m_Infoex || 0 == m_iLevelNo) {
			gameObject.SetActive(false);
		} 
		else {
			if (null == m_Infoex.picture) {
				m_Picture.sprite2D = CLobbyManager.THIS.spFriendNull;
			}
			else {
				m_Picture.sprite2D		= m_Infoex.picture;
				// The fixed size and depth are applied only to a real picture; the placeholder
				// sprite keeps its current layout.
				m_Picture.height		= 52;
				m_Picture.width			= 50;
				m_Picture.depth			= 99;
				m_Picture.Update();
			}
			m_Head.sprite	= GetCostumeSprite(m_Infoex.costumeHead);
			m_Body.sprite	= GetCostumeSprite(m_Infoex.costumeBody);
			m_Bag.sprite	= GetCostumeSprite(m_Infoex.costumeBag);

			// Hides the speech bubble and clears the invite flag after every redraw.
			ShowSendHeart(false);
		}
	}

	void ShowInvite() {
		m_Speak.gameObject.SetActive(true);
		m_Invite.gameObject.SetActive(true);
		m_Heart.gameObject.SetActive(false);
	}

	void ShowSendHeart(bool bShow) {
		// Any call, showing or hiding, drops a pending invite state.
		m_bInvite = false;

		if (bShow) {
			m_Speak.gameObject.SetActive(true);
			m_Heart.gameObject.SetActive(true);
			m_Invite.gameObject.SetActive(false);
		}
		else {
			m_Speak.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The code's range selects the slot and the remainder gives the sprite index, e.g. 2005 gives
	/// "body_5_s", falling back to "body_0_s" if that is absent; codes outside 1000–3999 return
	/// null.
	/// </summary>
	Sprite GetCostumeSprite(int iCode) {
		Sprite	sprite = null;
		string	str;
		if (1000 <= iCode && 2000 > iCode) {
			iCode -= 1000;
			str		= string.Format(@"head_{0}_s", iCode);
			sprite	= CAssetBundleManager.GetSprite(str);
			if (null == sprite) {
				sprite	= CAssetBundleManager.GetSprite("head_0_s");
			}
		}
		else if (2000 <= iCode && 3000 > iCode) {
			iCode -= 2000;
			str		= string.Format(@"body_{0}_s", iCode);
			sprite	= CAssetBundleManager.GetSprite(str);
			if (null == sprite) {
				sprite	= CAssetBundleManager.GetSprite("body_0_s");
			}
		}
		else if (3000 <= iCode && 4000 > iCode) {
			iCode -= 3000;
			str		= string.Format(@"bag_{0}_s", iCode);
			sprite	= CAssetBundleManager.GetSprite(str);
			if (null == sprite) {
				sprite	= CAssetBundleManager.GetSprite("bag_0_s");
			}
		}

		return sprite;
	}

	public void OnClicked() {
		StartCoroutine(CoHeartSend());
	}

	/// <summary>
	/// Waits one frame, then sends an invite for this friend's id only if the manager reports it is
	/// connected and prepared.
	/// </summary>
	IEnumerator CoInvite() {
		yield return null;
		if (CFriendManager.IsConnectedAndPrepared) {
			m_Speak.gameObject.SetActive(false);
			string[] infoID = new string[1];
			infoID[0] = m_Infoex.id;
			StartCoroutine(CFriendManager.Instance.CoInviteFriend(infoID));
		}
	}

	IEnumerator CoHeartSend() {
		ShowSendHeart(false);

		// Only acts when no heart cooldown remains; otherwise the click just hides the bubble.
		if (0 == m_Infoex.LeftHeartSeconds()) {
			CLobbyManager.THIS.IYesNoPanel_Heart.Title	= @"하트 보내기";
			CLobbyManager.THIS.IYesNoPanel_Heart.Message= "{0} 님에게\n하트를 선물합니다.\n카카오톡 메시지가 전송됩니다.".Replace("{0}", m_Infoex.name);

			// MenuMode is set before each panel and RefreshShowPanel is called after it closes.
			CLobbyManager.THIS.MenuMode = true;
			yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel(CLobbyManager.THIS.IYesNoPanel_Heart));
			CLobbyManager.THIS.RefreshShowPanel();
			if (false == CLobbyManager.THIS.IYesNoPanel_Heart.Result) {
				yield break;
			}

			// Waits for the send to finish, then reads the manager's completion flag and error
			// fields.
			yield return StartCoroutine(CKakaoManager.Instance.KakaoSendMessage(CKakaoManager.SendHeart, m_Infoex.id, KakaoLocalUser.Instance.nickName, @"send", 0));
			
			bool bSendOK			= false;
			string strTitle			= string.Empty;
			string strMessage		= string.Empty;
			
			if (CKakaoManager.Instance.m_bSendLinkGameMessagComplete) {
				bSendOK = true;
			}
			else {
				// Error codes 0 and 10 are still treated as success; the listed codes get specific
				// notices and any other code shows its number and message.
				switch(CKakaoManager.Instance.m_iKakaoErrorCode) {
				case -31:
					strTitle = @"알림";
					strMessage = "하트 발송 간격이\n너무 짧아서 보낼 수 없어요.";
					break;
				case -17:
					strTitle		= @"알림";
					strMessage		= "초대 메시지 수신을\n차단한 유저입니다.";
					break;
				case -16:
					strTitle		= @"알림";
					strMessage		= "메시지 수신을\n차단한 유저입니다.";
					break;
				case 0:
				case 10:
					bSendOK			= true;
					break;
				case -30:
					strTitle		= @"알림";
					strMessage		= "1일 초대 횟수\n30회를 초과하였습니다.";
					break;
				default:
					strTitle		= @"Error";
					strMessage		= string.Format(@"({0}) {1}", CKakaoManager.Instance.m_iKakaoErrorCode.ToString(), CKakaoManager.Instance.m_strKakaoErrorMessage);
					break;
				}
			}

			if (bSendOK) {
				// Stores the current time on the friend info and queues a "HeartSend" reward
				// entry.
				m_Infoex.heartT1 = CUserInfo.getTime();

				CAdvManager.m_RewardList.Add("HeartSend");
			}
			else {
				CLobbyManager.THIS.IOkPanel.Title	= strTitle;
				CLobbyManager.THIS.IOkPanel.Message	= strMessage;
				CLobbyManager.THIS.MenuMode			= true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
			}
		}
	}

	public void OnInviteSend() {
		Debug.Log(@"OnInviteSend");
	}
}
