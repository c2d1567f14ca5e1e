/*
 * Shows one invitable friend as a row with a name, a picture and an invite button, and runs the
 * invite flow when that button is clicked. FriendInfoSet stores the friend and styles the row. The
 * click coroutine asks for confirmation through the lobby's result panel and sends a Kakao invite
 * message. On success it marks the friend as sent in the shared friend list and grants a reward,
 * which m_iSetMode chooses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CInviteBestFriendArea : MonoBehaviour {

	CInvitableFriendInfo m_InvitableFriendInfo;

	UI2DSprite m_FriendFriendPic;
	UILabel m_FriendNameLabel;
	GameObject m_InviteButtonFalse;
	GameObject m_InviteButton;

	/// <summary>
	/// Set by the owning panel; the bestfriend mode value grants diamonds on success, and any other
	/// value refills hearts.
	/// </summary>
	public int m_iSetMode;

	/// <summary>
	/// Keeps a second click from starting another invite flow while one is running; the coroutine
	/// clears it at its end.
	/// </summary>
	bool m_bOnclickBestFriendInvite;
	// Use this for initialization
	void Awake ()
	{
		m_FriendFriendPic = transform.FindChild("InviteFriend").transform.FindChild("Friend").GetComponent<UI2DSprite>();
		m_FriendNameLabel = transform.FindChild("InviteFriend").transform.FindChild("NameLabel").GetComponent<UILabel>();
		m_InviteButtonFalse = transform.FindChild("InviteButtonFalse").gameObject;
		m_InviteButton = transform.FindChild("InviteButton").gameObject;

		m_bOnclickBestFriendInvite = false;
		
	}

	public void FriendInfoSet(CInvitableFriendInfo InvitableFriendInfo)
	{
		m_InvitableFriendInfo = InvitableFriendInfo;
		RefreshFriendInfo();
	}

	public void RefreshFriendInfo()
	{
		// With no friend assigned, the whole row is hidden.
		if(m_InvitableFriendInfo == null)
		{
			gameObject.SetActive(false);
			return;
		}
		
		m_FriendNameLabel.text = m_InvitableFriendInfo.name;

		// Appending "000" multiplies sendAt by 1000, so 1700 becomes 1700000. When GetSlotCoolMin
		// of that value is at most 43200 (12 * 60 * 60), the disabled invite button replaces the
		// active one.
		if(CServerManager.Instance.GetSlotCoolMin(long.Parse(m_InvitableFriendInfo.sendAt.ToString() + "000")) <= (12 * 60 * 60))
		{
			m_InviteButtonFalse.SetActive(true);
			m_InviteButton.SetActive(false);
		}

		if(m_InvitableFriendInfo.supportedDevice == false)
		{
			m_InviteButton.SetActive(false);
		}
		
		// Without a picture, the row keeps the sprite it already shows.
		if(null == m_InvitableFriendInfo.picture)
		{
			return;
		}
		m_FriendFriendPic.sprite2D = m_InvitableFriendInfo.picture;
		m_FriendFriendPic.height = 41;
		m_FriendFriendPic.width = 41;
	}

	public void OnclickBestFriendInvite()
	{
		StartCoroutine(coOnclickBestFriendInvite());
	}

	IEnumerator coOnclickBestFriendInvite()
	{
		if(m_bOnclickBestFriendInvite == true)
		{
			yield break;
		}
		m_bOnclickBestFriendInvite = true;
		
		CLobbyManager.THIS.IResultFriendInvitePanel_kakao.SetMode(CResultFriendInvitePanel.ResultFriendInMode.bestfriend);
		CLobbyManager.THIS.IResultFriendInvitePanel_kakao.FriendName = m_InvitableFriendInfo.name;
		
		yield return StartCoroutine(CCoFuncEx.CoShowResultFriendInvitePanel(CLobbyManager.THIS.IResultFriendInvitePanel_kakao));
		
		if(CLobbyManager.THIS.IResultFriendInvitePanel_kakao.Result == true)
		{

			yield return StartCoroutine(CKakaoManager.Instance.KakaoInviteMessage(CKakaoManager.Invite, m_InvitableFriendInfo.id, KakaoLocalUser.Instance.nickName));
			
			bool bSendOK = false;
			
			string strTitle = string.Empty;
			string strMessage = string.Empty;
			
			// A completed send counts as success. Otherwise Kakao codes 0 and 10 also count as
			// success, and each other code picks the title and message for the notice panel;
			// unknown codes show the code number with Kakao's error text.
			if(CKakaoManager.Instance.m_bSendLinkGameMessagComplete == true)
			{
				bSendOK = true;
			}
			else
			{
				switch(CKakaoManager.Instance.m_iKakaoErrorCode)
				{
				case 0:
				case 10:
					bSendOK = true;
					break;
				case -17:
					strTitle = "알림";
					strMessage = "초대 메시지 수신을\n차단한 유저입니다.";
					break;
				case -30 :
					strTitle = "알림";
					strMessage = "1일 초대 횟수\n30회를 초과하였습니다.";
					break;
				case -31 :
					strTitle = "알림";
					strMessage = "31일 이후에\n메시지 발송이 가능합니다.";
					break;
				case -32 :
					strTitle = "알림";
					strMessage = "1일 초대 횟수\n30회를 초과하였습니다.";
					break;
				default :
					strTitle = "Error";
					strMessage = string.Format("({0}) {1}", CKakaoManager.Instance.m_iKakaoErrorCode.ToString(), CKakaoManager.Instance.m_strKakaoErrorMessage);
					break;

				}
			}

			if(bSendOK == true)
			{
				m_InviteButtonFalse.SetActive(true);
				m_InviteButton.SetActive(false);
				// Records the send time on the matching entry of the shared list, so later
				// refreshes treat this friend as recently invited.
				CFriendManager.m_lstInvitableFriendInfo.Find(s => s.id == m_InvitableFriendInfo.id).sendAt = CUserInfo.getTime();
				
				if(m_iSetMode != (int)(CResultFriendInvitePanel.ResultFriendInMode.bestfriend))
				{
					// Tops hearts up to 5. With 2 hearts the loop runs 3 times and adds one
					// "Heart" reward entry per heart; with 5 or more it does not run.
					int iNeedCount = 5 - CUserInfo.Instance.HeartCount;
					for(int i = 0; i < iNeedCount; i++)
					{
						CAdvManager.m_RewardList.Add("Heart");
						CUserInfo.Instance.HeartCount++;
					}

                    CLobbyManager.THIS.UpdateUserInfo();
					
					CLobbyManager.THIS.IOkPanel.Title = "하트 충전";
					CLobbyManager.THIS.IOkPanel.Message = "하트 풀세트가 충전되었습니다.";
					
					CLobbyManager.THIS.MenuMode = true;
					yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
					CLobbyManager.THIS.RefreshShowPanel();
					
					if(null != CLobbyManager.THIS.m_CBuyHeartPanel && CLobbyManager.THIS.m_CBuyHeartPanel.gameObject.activeSelf == true)
					{
						CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.m_CBuyHeartPanel.gameObject, false, true);
					}
				}
				else
				{
					// Best-friend mode pays 50 diamonds when EventMode is 1 and 10 otherwise,
					// matching the label the panel shows.
					if(CUserInfo.Instance.EventMode == 1)
					{
						CAdvManager.m_RewardList.Add("BFI50");
						CUserInfo.Instance.Diamond += 50;
						CLobbyManager.THIS.UpdateUserInfo();
					}
					else
					{
						CAdvManager.m_RewardList.Add("BFI");
						CUserInfo.Instance.Diamond += 10;
						CLobbyManager.THIS.UpdateUserInfo();
					}

                    CLobbyManager.THIS.m_CLobbyMenu.m_MenuSlots[(int)CLobbyMenu.ESlotKind.invite].gameObject.SetActive(false);
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ICompleteInvitePanel.gameObject, true, false);
				}
				// Reached from either reward branch, so the best-friend list closes after any
				// successful invite.
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInviteBestFriendsPanel.gameObject, false, true); 
			}
			else
			{
				CLobbyManager.THIS.IOkPanel.Title = strTitle;
				CLobbyManager.THIS.IOkPanel.Message = strMessage;
				
				CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
			}
		}
		
		// Reached after cancel, failure and success alike, so the row accepts clicks again.
		m_bOnclickBestFriendInvite = false;
	}

	private bool IsSameFriend(CInvitableFriendInfo s){
		if(s.id == m_InvitableFriendInfo.id){
			return true;
		}
		else{
			return false;
		}
	}




}
