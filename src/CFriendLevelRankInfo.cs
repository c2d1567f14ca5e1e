/*
 * Fills one entry of a level ranking list, either for the local player or for a friend, and lets
 * the player send that friend a heart. SetFriendInfo decides which by the entry id and calls
 * RefreshMyInfo or RefreshTopFriendInfo; both set the medal through SetRank and the avatar through
 * SetPicture. OnClick_SendHeart runs CoSendHeart, which asks for confirmation, sends the message,
 * then records the send time or shows an error. Panels are taken from CLobbyManager when it exists
 * and from CGameManager otherwise.
 */
using UnityEngine;
using System.Collections;
using KiiCorp.Cloud.Storage;

public class CFriendLevelRankInfo : MonoBehaviour 
{
	Transform				m_Medal;				/// 랭킹 보석

	Transform				m_Heart;				/// 하트 보내기

	UILabel					m_IDLabel;				/// 캐릭터 이름
	
	UILabel					m_ScoreLabel;			/// 점수

	UILabel					m_MedalLabel;			/// 랭킹

	CFriendInfoEx			m_FriendInfoEx;

	CFriendLevelRank		m_FriendRank = null;

	string					objName;

	UI2DSprite 				m_Picture;

	GameObject				m_IsActive;

	GameObject				m_Notsend;

	public Sprite			m_spRankingFirst;

	public Sprite			m_spRankingSecond;

	public Sprite			m_spRankingThird;

	public Sprite			m_spRankingNormal;

	private int				m_iRank = -1;

	bool					bCoolT			= true;

	/// <summary>
	/// Guards CoSendHeart against a second run while one is still waiting on a panel or on the
	/// send.
	/// </summary>
	bool					m_bOnSendHeart = false;

	void Awake()
	{
		m_IsActive 	= transform.FindChild("IsActive").gameObject;
		m_Medal		= m_IsActive.transform.FindChild("Medal");
		m_Picture	= m_IsActive.transform.FindChild("Picture").GetComponent<UI2DSprite>();
		m_IDLabel 	= m_IsActive.transform.FindChild("IDLabel").GetComponent<UILabel>();
		m_ScoreLabel = m_IsActive.transform.FindChild("ScoreLabel").GetComponent<UILabel>();
		m_MedalLabel 	= m_IsActive.transform.FindChild("MedalLabel").GetComponent<UILabel>();
		m_Heart 	= m_IsActive.transform.FindChild("Heart");
	}

	/// <summary>
	/// An id of "me" shows the local player. Any other id must be in the friend map; otherwise
	/// nothing is redrawn, and TryGetValue leaves m_FriendInfoEx null.
	/// </summary>
	public void SetFriendInfo( CFriendLevelRank friendRank, int iRank )
	{
		m_FriendRank = friendRank;

		if( 0 == string.Compare( friendRank.id, "me"))
		{
			m_iRank = iRank;
			RefreshMyInfo();
		}
		else if( CFriendManager.m_mapFriendInfoEx.TryGetValue( friendRank.id, out m_FriendInfoEx ))
		{
			m_iRank = iRank;
			RefreshTopFriendInfo();
		}
	}

	public void RefreshMyInfo()
	{
		m_IsActive.SetActive(true);

		SetRank(m_iRank);

		m_IDLabel.text 		= KakaoLocalUser.Instance.nickName;
		m_ScoreLabel.text	= m_FriendRank.score.ToString();

		m_Heart.gameObject.SetActive(false);

		SetPicture(CUserInfo.Instance.Picture);

	}

	public void RefreshTopFriendInfo()
	{
		
		m_IsActive.SetActive(true);

		SetRank(m_iRank);

		// The medal is drawn before this check, so a null map entry still shows its rank.
		if( null == m_FriendInfoEx )
			return;

		m_IDLabel.text 		= m_FriendInfoEx.name;
		m_ScoreLabel.text	= m_FriendRank.score.ToString();

		// The heart button is hidden for the signed-in user's own entry and for friends who block
		// messages. It is also hidden while the cooldown minutes computed from heartT1 are 1440
		// (24 hours) or fewer.
		if(m_FriendRank.id != KiiUser.CurrentUser.Username)
		{
			long	slotMin	= CServerManager.Instance.GetSlotCoolMin(m_FriendInfoEx.heartT1);
            
			if( m_FriendInfoEx.messageBlocked || slotMin <= 24*60 )
			{
				m_Heart.gameObject.SetActive(false);
			}
			else
			{
				m_Heart.gameObject.SetActive(true);
			}
		}
		else
		{
			m_Heart.gameObject.SetActive(false);
		}

		SetPicture(m_FriendInfoEx.picture);
	}

	/// <summary>
	/// A null picture falls back to the placeholder sprite of whichever manager exists; with
	/// neither, the old sprite stays. Only a real picture is resized to its native size.
	/// </summary>
	public void SetPicture(Sprite picture)
	{
		if(null == picture)
		{
			if( null != CLobbyManager.THIS )
			{
				m_Picture.sprite2D = CLobbyManager.THIS.spFriendNull;
			}
			else if( null != CGameManager.THIS )
			{
				m_Picture.sprite2D = CGameManager.THIS.spFriendNull;
			}
			return;
		}
		else
		{
			m_Picture.sprite2D = picture;
			m_Picture.MakePixelPerfect();
		}
	}

	/// <summary>
	/// rank is 0-based. Ranks 0, 1 and 2 get the three medal sprites with no number; any other rank
	/// gets the plain medal with rank + 1 printed, so 4 shows "5".
	/// </summary>
	public void SetRank(int rank)
	{
		m_MedalLabel.gameObject.SetActive(false);

		if( 0 == rank )
		{
			m_Medal.gameObject.SetActive(true);
			m_Medal.GetComponent<UI2DSprite>().sprite2D = m_spRankingFirst;
		}
		else if( 1 == rank )
		{
			m_Medal.gameObject.SetActive(true);
			m_Medal.GetComponent<UI2DSprite>().sprite2D = m_spRankingSecond;
		}
		else if( 2 == rank )
		{
			m_Medal.gameObject.SetActive(true);
			m_Medal.GetComponent<UI2DSprite>().sprite2D = m_spRankingThird;
		}
		else
		{
			m_MedalLabel.gameObject.SetActive(true);
			m_Medal.gameObject.SetActive(true);
			m_Medal.GetComponent<UI2DSprite>().sprite2D = m_spRankingNormal;
			m_MedalLabel.text = ( rank + 1).ToString();
		}
	}

	IEnumerator CoSendHeart()
	{
		if( true == m_bOnSendHeart )
			yield break;

		CYesNoPanel yesNoPanel = null;
		if( null != CLobbyManager.THIS )
		{
			yesNoPanel = CLobbyManager.THIS.IYesNoPanel_Heart;
		}
		else if( null != CGameManager.THIS )
		{
			yesNoPanel = CGameManager.THIS.IYesNoPanel_Heart;
		}
		if( null == yesNoPanel )
			yield break;

		// Set only after a panel is found, so a missing panel leaves the guard clear.
		m_bOnSendHeart = true;
		
		yesNoPanel.Title = "하트 보내기";
		yesNoPanel.Message = m_FriendInfoEx.name + " 님에게\n하트를 선물합니다.\n카카오톡 메시지가 전송됩니다.";
		
		if( null != CLobbyManager.THIS )
		{
			CLobbyManager.THIS.MenuMode = true;
		}
		else if( null != CGameManager.THIS )
		{
			CGameManager.THIS.MenuMode = true;
		}
		
		yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel(yesNoPanel));
		
		if( null != CLobbyManager.THIS )
		{
			CLobbyManager.THIS.RefreshShowPanel();
		}
		else if( null != CGameManager.THIS )
		{
			CGameManager.THIS.RefreshShowPanel();
		}
		
		//--------------확인
		if( !yesNoPanel.Result )
		{
			m_bOnSendHeart = false;
			yield break;
		}

		// The heart button is hidden before the send so it cannot be pressed again while the send
		// is pending.
		m_Heart.gameObject.SetActive(false);

		yield return StartCoroutine(CKakaoManager.Instance.KakaoSendMessage(CKakaoManager.SendHeart, m_FriendInfoEx.id, KakaoLocalUser.Instance.nickName, "send", 0));

		bool bSendOK = false;
		string strTitle = string.Empty;
		string strMessage = string.Empty;
		// A send counts as a success when the completion flag is set or the error code is 0 or 10.
		// Codes -16, -30 and -31 get their own notice text, and any other code shows its number
		// and message.
		if ( CKakaoManager.Instance.m_bSendLinkGameMessagComplete )
		{
			bSendOK = true;
		}
		else
		{
			switch (CKakaoManager.Instance.m_iKakaoErrorCode)
			{
			case -16:
				strTitle = "알림";
				strMessage = "메시지 수신을\n차단한 유저입니다.";
				break;
			case -30:
				strTitle = "알림";
				strMessage = "1일 초대 횟수\n30회를 초과하였습니다.";
				break;
			case -31:
				strTitle = "알림";
				strMessage = "하트 발송 간격이\n너무 짧아서 보낼 수 없어요.";
				break;
			case 0:
			case 10:
				bSendOK = true;
				break;
			default:
				strTitle = "Error";
				strMessage = string.Format("({0}) {1}", CKakaoManager.Instance.m_iKakaoErrorCode.ToString(), CKakaoManager.Instance.m_strKakaoErrorMessage);
				break;
			}
		}

		if( bSendOK )
		{
			// The send time is written back to the shared friend map, which later heart checks
			// read through heartT1.
			CFriendManager.m_mapFriendInfoEx[m_FriendInfoEx.id].heartT1 = CUserInfo.getTime();
			
			CAdvManager.m_RewardList.Add("HeartSend");
		}
		else
		{
			COkPanel okPanel = null;
			if( null != CLobbyManager.THIS )
			{
				okPanel = CLobbyManager.THIS.IOkPanel;
			}
			else if( null != CGameManager.THIS )
			{
				okPanel = CGameManager.THIS.IOkPanel;
			}
			
			if( null != okPanel )
			{
				okPanel.Title = strTitle;
				okPanel.Message = strMessage;
				
				if( null != CLobbyManager.THIS )
				{
					CLobbyManager.THIS.MenuMode = true;
				}
				else if( null != CGameManager.THIS )
				{
					CGameManager.THIS.MenuMode = true;
				}
				
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(okPanel));
				
				if( null != CLobbyManager.THIS )
				{
					CLobbyManager.THIS.RefreshShowPanel();
				}
				else if( null != CGameManager.THIS )
				{
					CGameManager.THIS.RefreshShowPanel();
				}
			}
		}
		
		// Cleared on every path that reaches here, success or failure, so another send can start.
		m_bOnSendHeart = false;
	}

	public void OnClick_SendHeart()
	{
		StartCoroutine(CoSendHeart());
		
	}
}
