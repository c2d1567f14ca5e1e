/*
 * Drives the panel shown when the player is short of hearts: buy them with diamonds, request them
 * from friends, or invite friends. At Start, SortButtons decides whether the invite button appears
 * next to the request button or the request button sits alone in the centre. CoBuyHeart follows
 * the same flow as the heart alarm panel: confirmation, a full-heart check at 5, a diamond check
 * against the configured price, the server purchase, then the result panel.
 */
using UnityEngine;
using System.Collections;

public class CBuyHeartPanel : MonoBehaviour {
	
	GameObject m_DiaPurchaseButton;
	GameObject m_RecvHeartFriendButton;
	GameObject m_InviteFriendButton;
	/// <summary>
	/// The child objects must exist under these exact names, or the lookups fail on first use.
	/// </summary>
	void Awake()
	{
		m_DiaPurchaseButton = transform.FindChild("DiaPurchaseButton").gameObject;
		m_RecvHeartFriendButton = transform.FindChild("RecvHeartFriendButton").gameObject;
		m_InviteFriendButton = transform.FindChild("InviteFriendButton").gameObject;
	}

	/// <summary>
	/// The layout is worked out once here; later changes to hearts or friends only show up if
	/// SortButtons is called again.
	/// </summary>
	void Start()
	{
		SortButtons ();
	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IBuyHeartPanel.gameObject, false, false);
	}

	public void OnReqFriendButton()
	{
		if(CFriendManager.IsConnectedAndPrepared)
		{
			CLobbyManager.THIS.IRequestHeartPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IRequestHeartPanel.gameObject, true, false);
		}
	}

	public void SortButtons()
	{
		// 좌표값 정렬하기
		
		Vector3 vRecv = m_RecvHeartFriendButton.transform.localPosition;
		Vector3 vInvi = m_InviteFriendButton.transform.localPosition;
		
		// The invite button appears only when HeartMode is 1, the last completed level is below
		// 100, at least one invitable friend exists and hearts are below 5; any failed condition
		// centres the request button alone.
		if(CUserInfo.Instance.HeartMode == 1 && CUserInfo.Instance.LastCompleteLevelNo < 100 )
		{
			int iCount = CFriendManager.m_lstInvitableFriendInfo.Count;
			if(0 < iCount && CUserInfo.Instance.HeartCount < 5)
			{
				// 두개다 배치해서 띄워보기
				m_RecvHeartFriendButton.transform.localPosition = new Vector3(-110.0f, vRecv.y, vRecv.z);
				m_InviteFriendButton.SetActive(true);
			}
			else
			{
				// 한개만 배치해서 띄워보기
				m_RecvHeartFriendButton.transform.localPosition = new Vector3(0.0f, vRecv.y, vRecv.z);
				m_InviteFriendButton.SetActive(false);
			}
		}
		else
		{
			// 한개만 배치해서 띄워보기
			m_RecvHeartFriendButton.transform.localPosition = new Vector3(0.0f, vRecv.y, vRecv.z);
			m_InviteFriendButton.SetActive(false);
		}
		
	}

	public void OnDiaPurchaseButton()//다이아 구매
	{
		// 다이아로 하트 구입창 열어주기
		StartCoroutine(CoBuyHeart());

	}

	/// <summary>
	/// Unlike OnReqFriendButton, this opens the request panel without checking the friend
	/// connection.
	/// </summary>
	public void OnRecvHeartFriendButton()
	{
		CLobbyManager.THIS.IRequestHeartPanel.Refresh();
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IRequestHeartPanel.gameObject, true, false);
	}

	IEnumerator coShowMessage()
	{
		CLobbyManager.THIS.IOkPanel.Title = Localization.Get("HeartMaxTitle");
		CLobbyManager.THIS.IOkPanel.Message = Localization.Get("HeartMaxMessage");
		
		CLobbyManager.THIS.MenuMode = true;
		yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
		
		CLobbyManager.THIS.RefreshShowPanel();
	}

	public void OnInviteFriendButton()//초대하러가기
	{
		// Below 5 hearts the invite panel opens in mode 2; at 5 or more a max-heart message is
		// shown instead.
		if(CUserInfo.Instance.HeartCount < 5)
		{
			CLobbyManager.THIS.IInviteBestFriendsPanel.SetMode = 2;
			CLobbyManager.THIS.IInviteBestFriendsPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInviteBestFriendsPanel.gameObject, true, false);			
		}
		else
		{
			StartCoroutine(coShowMessage());
		}
	}

	IEnumerator CoBuyHeart()
	{
		CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
		CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseHeartMessage");
		
		CLobbyManager.THIS.MenuMode = true;
		
		yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));
		
		// A declined confirmation falls through to the final RefreshShowPanel.
		if(CLobbyManager.THIS.IBuyNowPanel.Result)
		{
			// 하트가 맥스인지 체크
			if(CUserInfo.Instance.HeartCount >= 5)
			{
				// 이미 하트가 완전합니다
				CLobbyManager.THIS.IOkPanel.Title = Localization.Get("PurchaseHeart");
				CLobbyManager.THIS.IOkPanel.Message = Localization.Get("HeartisalreadyFULL");
				
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				
				CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);
				CLobbyManager.THIS.RefreshShowPanel();
				yield break;
			}
			
			// 다이아가 충분하지 않을 경우 체크
			if(CUserInfo.Instance.Diamond < CConfigEx.ConfigInfo.Heart_Price)
			{
				// 다이아 구입창 호출
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
				// Leaves this panel open and skips RefreshShowPanel, with only the diamond
				// shortage panel requested.
				yield break;
			}
			else
			{
				
				CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
				CLobbyManager.THIS.ShowLoadingProgress(true);				
				
				yield return StartCoroutine(CServerManager.Instance.CoPurchaseHeart());
				CLobbyManager.THIS.ShowLoadingProgress(false);
				
				// The result panel opens on both outcomes with PanelOption set to match, and user
				// info is refreshed only on success.
				if(CServerManager.Instance.PurchaseHeartResult)
				{
					CLobbyManager.THIS.IResultAddHeartPanel.PanelOption = true;
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultAddHeartPanel.gameObject, true, false);
					CLobbyManager.THIS.UpdateUserInfo();
				}
				else
				{
					CLobbyManager.THIS.IResultAddHeartPanel.PanelOption = false;
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultAddHeartPanel.gameObject, true, false);
				}
				
				// This panel closes after the result panel has been requested.
				CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);
				
				
			}
		}
		CLobbyManager.THIS.RefreshShowPanel();
	}

	/// <summary>
	/// Closes the panel exactly as OnCancel does.
	/// </summary>
	public void OnBackButton()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IBuyHeartPanel.gameObject, false, false);
	}

}
