/*
 * One row in the send-treasure friend list: it shows a friend's name and picture and sends that
 * friend a treasure message through CKakaoManager. A send that counts as successful increases the
 * send panel's TreasureCheckCount, marks the row checked, and closes the panel once the count
 * reaches five. m_bOnRequestButton stops a second click from starting another send while one is
 * still waiting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CTreasureSendFriendArea : MonoBehaviour {
	
	CLobbyManager m_lm;
	
    GameObject m_Friend;
	UI2DSprite m_FriendFriendPic;
	CFriendInfoEx m_FriendInfoEx;

	GameObject m_Check;
	GameObject m_UnCheck;
	
	UILabel m_FriendNameLabel;
	
	bool m_bCheck;
	bool m_bOnRequestButton = false;

    void Awake()
    {
        m_Friend = transform.FindChild("Friend").gameObject;
        m_FriendFriendPic = m_Friend.transform.FindChild("Friend").GetComponent<UI2DSprite>();
		m_FriendNameLabel = m_Friend.transform.FindChild("NameLabel").GetComponent<UILabel>();

		m_Check = transform.FindChild("Check").gameObject;
		m_UnCheck = transform.FindChild("UnCheck").gameObject;
		
		m_bCheck = false;
		
		// OnEnable runs after Awake and calls Check(false), which shows UnCheck again, so this
		// hidden state lasts only until then.
		m_UnCheck.SetActive(false);

		m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
		m_bOnRequestButton = false;
    }

	void OnEnable()
	{
		// Every enable shows the row as unchecked, and lets it send again: a send that was still
		// pending when the row was hidden stopped before clearing the flag.
		OnCheckButton();
		m_bOnRequestButton = false;
	}

	/// <summary>
	/// The button names are the reverse of the state they set: OnCheckButton clears the check, and
	/// OnUnCheckButton sets it.
	/// </summary>
	public void OnCheckButton()
	{
		Check(false);
	}
	
	public void OnUnCheckButton()
	{
		Check(true);
	}
	
	/// <summary>
	/// Exactly one of the two markers is visible: Check when bCheck is true, UnCheck otherwise.
	/// </summary>
	public void Check(bool bCheck)
	{
		m_bCheck = bCheck;
		
		if(m_bCheck)
		{
			m_Check.SetActive(true);
			m_UnCheck.SetActive(false);
		}
		else
		{
			m_Check.SetActive(false);
			m_UnCheck.SetActive(true);
		}
	}
	
	public void FriendInfoSet(CFriendInfoEx FriendInfoEx)
	{
		m_FriendInfoEx = FriendInfoEx;
		
		RefreshFriendInfo();
	}

	public void RefreshFriendInfo()
	{
		// A row with no friend data, or with no id, hides itself instead of showing empty fields.
		if(null==m_FriendInfoEx || null == m_FriendInfoEx.id)
		{
			this.gameObject.SetActive(false);
			return;
		}
		
		m_FriendNameLabel.text = m_FriendInfoEx.name;
		if(null!=m_FriendInfoEx.picture)
		{
			m_FriendFriendPic.sprite2D = m_FriendInfoEx.picture;
			// A real picture is forced to 41 by 41; the fallback sprite keeps the widget's current
			// size.
			m_FriendFriendPic.height = 41;
			m_FriendFriendPic.width = 41;
		}
		else
		{
			m_FriendFriendPic.sprite2D = CLobbyManager.THIS.spFriendNull;
		}
	}
	
	public void OnRequestButton()
	{
		StartCoroutine(CoRequestButton());
	}
	IEnumerator CoRequestButton()
	{
		// A click while a send is pending ends at once; every path below reaches the line that
		// clears the flag.
		if(m_bOnRequestButton)
			yield break;
		
		m_bOnRequestButton = true;
        yield return StartCoroutine(CKakaoManager.Instance.KakaoSendMessage(CKakaoManager.TreasureSend, m_FriendInfoEx.id, KakaoLocalUser.Instance.nickName, "Treasure"));
        bool bSendOK = false;
        // Besides a completed send, error codes 0 and 10 also count as sent. The listed negative
        // codes and any other code each show a notice and count as not sent.
        if (CKakaoManager.Instance.m_bSendLinkGameMessagComplete)
        {
            // 메시지 보내기 성공.
            bSendOK = true;
        }
        else
        {
            switch (CKakaoManager.Instance.m_iKakaoErrorCode)
            {
            case (0):
                // 초대에 성공 false 판단으로 템떨굼
                bSendOK = true;
                break;
            case (10):
                // 동일한 contex로 친구에게 메시지를 보낸 적이 있음. 템 주기 OK!
                bSendOK = true;
                break;
            case (-16):
                CLobbyManager.THIS.IOkPanel.Title = "알림";
                CLobbyManager.THIS.IOkPanel.Message = "메시지 수신을\n차단한 유저입니다.";
                CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
                break;
            case (-30):
                CLobbyManager.THIS.IOkPanel.Title = "알림";
                CLobbyManager.THIS.IOkPanel.Message = "1일 초대 횟수\n30회를 초과하였습니다.";
                CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
                break;
            case (-31):
                CLobbyManager.THIS.IOkPanel.Title = "알림";
                CLobbyManager.THIS.IOkPanel.Message = "선물 발송 간격이\n너무 짧아서 보낼 수 없어요.";
                CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
                break;
            default:
                CLobbyManager.THIS.IOkPanel.Title = "Error";
                CLobbyManager.THIS.IOkPanel.Message = string.Format("({0}) {1}",
                                                                    CKakaoManager.Instance.m_iKakaoErrorCode.ToString(),
                                                                    CKakaoManager.Instance.m_strKakaoErrorMessage);
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                CLobbyManager.THIS.RefreshShowPanel();
                break;
            }
        }
        
		// Only a counted send increases the shared count, and the fifth one hides the whole send
		// panel, not just this row.
		if(bSendOK)
		{
			CLobbyManager.THIS.ITreasureSendFriendPanel.TreasureCheckCount ++;	
			OnUnCheckButton();
			
			if(CLobbyManager.THIS.ITreasureSendFriendPanel.TreasureCheckCount >= 5)
			{
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ITreasureSendFriendPanel.gameObject,false);
			}
		}
		
		m_bOnRequestButton = false;
	}
	
}
