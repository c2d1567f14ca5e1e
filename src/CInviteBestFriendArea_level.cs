/*
 * Shows one invitable friend's name and picture with an invite button, and runs the invite flow
 * when the button is pressed. FriendInfoSet stores the friend and redraws. A click opens a confirm
 * panel and sends the invite message. On success it grants five moves, resets the board, stamps
 * the friend's send time and closes the no-move and invite panels. On failure an OK panel shows a
 * message picked by error code.
 */
using UnityEngine;
using System.Collections;

public class CInviteBestFriendArea_level : MonoBehaviour {

	private CInvitableFriendInfo m_InvitableFriendInfo = null;
	private UI2DSprite m_FriendFriendPic;
	private UILabel m_FriendNameLabel;

	private GameObject m_InviteButtonFalse;
	private GameObject m_InviteButton;
	/// <summary>
	/// Set while an invite flow runs, so further clicks return at once.
	/// </summary>
	private bool m_bOnOnclickBestFriendInvite;

	void Awake (){
		m_FriendFriendPic	= transform.FindChild ("InviteFriend").transform.FindChild ("Friend").GetComponent <UI2DSprite>();
		m_FriendNameLabel	= transform.FindChild ("InviteFriend").transform.FindChild ("NameLabel").GetComponent<UILabel>();
		m_InviteButtonFalse	= transform.FindChild ("InviteButtonFalse").gameObject;
		m_InviteButton		= transform.FindChild ("InviteButton").gameObject;
		m_bOnOnclickBestFriendInvite = false;
	}

	public void FriendInfoSet(CInvitableFriendInfo InvitableFriendInfo) {
		m_InvitableFriendInfo = InvitableFriendInfo;
		RefreshFriendInfo ();
	}

	public void RefreshFriendInfo () {
		// With no friend the whole area is hidden. A missing picture returns before the button
		// checks, so the button states stay as they were.
		if (m_InvitableFriendInfo == null) {
			gameObject.SetActive(false);
			return;
		}

		m_FriendNameLabel.text = m_InvitableFriendInfo.name;

		if (null == m_InvitableFriendInfo.picture) {
			return;
		}

		m_FriendFriendPic.sprite2D = m_InvitableFriendInfo.picture;
		m_FriendFriendPic.height = 41;
		m_FriendFriendPic.width = 41;

		// Appending three zeros to sendAt before parsing multiplies it by 1000 (1700 becomes
		// 1700000); a result up to 12*60*60 = 43200 swaps in the disabled button.
		if (CServerManager.Instance.GetSlotCoolMin(long.Parse(m_InvitableFriendInfo.sendAt.ToString()+"000")) <= 12*60*60) {
			m_InviteButtonFalse.SetActive(true);
			m_InviteButton.SetActive(false);
		}

		// Unsupported devices lose the invite button without the disabled one being shown.
		if (!m_InvitableFriendInfo.supportedDevice) {
			m_InviteButton.SetActive (false);
		}



	}

	public void OnclickBestFriendInvite () {
		StartCoroutine (coOnclickBestFriendInvite());
	}

	private IEnumerator coOnclickBestFriendInvite () {
		if (m_bOnOnclickBestFriendInvite)
			yield break;
		m_bOnOnclickBestFriendInvite = true;
		CGameManager.THIS.IResultFriendInvitePanel_kakao.SetMode(1);
		CGameManager.THIS.IResultFriendInvitePanel_kakao.FriendName = m_InvitableFriendInfo.name;
		CGameManager.THIS.MenuMode			= true;
		yield return StartCoroutine(CCoFuncEx.CoShowResultFriendInvitePanel( CGameManager.THIS.IResultFriendInvitePanel_kakao ));
		CGameManager.THIS.RefreshShowPanel();
		if (CGameManager.THIS.IResultFriendInvitePanel_kakao.Result) {

			string strTitle = string.Empty;
			string strMessage = string.Empty;
			bool bSendOK = false;

			yield return StartCoroutine (CKakaoManager.Instance.KakaoInviteMessage(CKakaoManager.Invite, m_InvitableFriendInfo.id, KakaoLocalUser.Instance.nickName));
			// A completed send counts as success; otherwise codes 0 and 10 also count. A few known
			// codes get fixed text, and any other code is shown with its message.
			if (CKakaoManager.Instance.
			    m_bSendLinkGameMessagComplete) {
				bSendOK = true;
			} else {
				switch (CKakaoManager.Instance.m_iKakaoErrorCode) {
				case 0: case 10:
					bSendOK = true; break;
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
				case -17 :
					strTitle = "알림";
					strMessage = "초대 메시지 수신을\n차단한 유저입니다.";
					break;
				default:
					strTitle = "Error";
					strMessage = string.Format ("({0}) {1}", CKakaoManager.Instance.m_iKakaoErrorCode.ToString (), CKakaoManager.Instance.m_strKakaoErrorMessage);
					break;					
				}
			}

			if (bSendOK) {
				CAdvManager.m_RewardList.Add("FI");
				CGameManager.THIS.LeftMoves += 5;
				CGameManager.THIS.LevelCompleted = false;
				CBoardManager.THIS.InitManager();
				m_InviteButtonFalse.SetActive(true);
				m_InviteButton.SetActive(false);

				// Writes the current time into the matching list entry, so later refreshes compare
				// against this send.
				CFriendManager.m_lstInvitableFriendInfo.Find(IsSameFriend).sendAt = CUserInfo.getTime(); 

				CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INoMovePanel.gameObject, false, false);
				CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IInviteBestFriendPanel.gameObject, false, false);
			} else {
				CGameManager.THIS.IOkPanel.Title = strTitle;
				CGameManager.THIS.IOkPanel.Message = strMessage;
				CGameManager.THIS.MenuMode = true;
				yield return StartCoroutine (CCoFuncEx.CoShowOkPanel (CGameManager.THIS.IOkPanel));
				CGameManager.THIS.RefreshShowPanel ();
			}


		}
		// Reached on every path that passes the guard, including cancel and failure.
		m_bOnOnclickBestFriendInvite = false;
	}

	/// <summary>
	/// Find predicate that matches list entries to the friend shown here by id.
	/// </summary>
	private bool IsSameFriend(CInvitableFriendInfo s) {
		if (s.id == m_InvitableFriendInfo.id) {
			return true;
		} else {
			return false;
		}
	}

}
