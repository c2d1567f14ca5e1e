/*
 * Lets the player pick invitable friends, two per row, and invite them in one batch. Rows are
 * built once, on enable or Refresh, from the shared friend list. Row check marks add and remove
 * ids in inviteIds, and Check and AllCheck keep the select-all mark in step. Sending runs the
 * friend manager's invite coroutine; if it reports success, the FriendInvite server call repeats
 * until a reply arrives without a server error. The gold gained is then shown and every selection
 * is cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CInviteFriendsPanel : MonoBehaviour {

	GameObject m_ScrollBar;
	UIScrollView m_ScrollView;
	UIGrid m_Grid;
	GameObject m_AllCheckButton;
	GameObject m_Check;
	GameObject m_SendButton;
	GameObject m_NoFriendListArea;
	CInviteFriendArea[] m_FriendAreaPanel;

	bool m_bInitPanel = false;

	/// <summary>
	/// Ids of checked friends, added and removed by the rows' CheckRequest in the order the player
	/// checks them.
	/// </summary>
	public List<string> inviteIds;
	public GameObject m_InviteFriendArea;
	// Use this for initialization
	void Awake ()
	{
		inviteIds = new List<string>();
		m_ScrollBar = transform.FindChild("Scroll Bar").gameObject;
		
		m_ScrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
		m_Grid = m_ScrollView.transform.FindChild("Grid").GetComponent<UIGrid>();
		m_AllCheckButton = transform.FindChild("AllCheckButton").gameObject;
		m_Check = m_AllCheckButton.transform.FindChild("Check").gameObject;
		m_SendButton = transform.FindChild("SendButton").gameObject;

		m_NoFriendListArea = transform.FindChild("NoMessageListArea").gameObject;
	}
	
	void OnEnable ()
	{
		InitPanel();
	}
	
	public void Refresh()
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		
		if(CFriendManager.m_lstInvitableFriendInfo.Count > 0)
		{
			m_Grid.repositionNow = true;
			
			m_NoFriendListArea.SetActive(false);
			InitPanel();
		}
		else
		{
			m_NoFriendListArea.gameObject.SetActive(true);
			// With no friends, the send and select-all buttons are hidden too.
			m_SendButton.SetActive(false);
			m_AllCheckButton.SetActive(false);
		}
	}
	
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInviteFriendsPanel.gameObject, false, false);
	}
	
	void InitPanel(bool bForce = false)
	{
		// 초기화 되어 있으면 
		if(m_bInitPanel)
		{
			return;
		}

		m_bInitPanel = true;

		// 2명단위로 계산
		double dbCount = CFriendManager.m_lstInvitableFriendInfo.Count / 2f;
		// Rows hold two friends each, rounded up: 5 friends give 2.5 and so 3 rows.
		int iCount = int.Parse(System.Math.Ceiling(dbCount).ToString());

		m_FriendAreaPanel = new CInviteFriendArea[iCount];
		Debug.Log("CFriendManager.m_lstInvitableFriendInfo.Count : " + CFriendManager.m_lstInvitableFriendInfo.Count);
		for(int i = 0; i < iCount; i++)
		{
			GameObject NewSlot = NGUITools.AddChild(m_Grid.gameObject, m_InviteFriendArea);
			CInviteFriendArea newElement = NewSlot.GetComponent<CInviteFriendArea>();
			m_FriendAreaPanel[i] = newElement;
		}
		
		m_Grid.GetComponent<UIGrid>().Reposition();
		m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
		
		RefreshFriendAreaPanel();

	}
	
	void RefreshFriendAreaPanel()
	{
		for(int i = 0; i< m_Grid.transform.childCount; i++)
		{
			// Row i takes friends 2i and 2i+1. With 5 friends, row 2 gets only friend 4, so its
			// second slot stays null and that cell hides itself. Rows past the list are hidden.
			if(i*2 < CFriendManager.m_lstInvitableFriendInfo.Count)
			{
				CInvitableFriendInfo[] infos = new CInvitableFriendInfo[2];

				infos[0] = CFriendManager.m_lstInvitableFriendInfo[i*2];
				if(i*2+1 < CFriendManager.m_lstInvitableFriendInfo.Count)
				{
					infos[1]= CFriendManager.m_lstInvitableFriendInfo[i*2+1];
				}
				
				m_FriendAreaPanel[i].FriendInfoSet(infos);
				
			}
			else
			{
				m_FriendAreaPanel[i].gameObject.SetActive(false);
			}
		}

		m_ScrollView.ResetPosition();
		m_Grid.Reposition();
	}

	public void AllCheck()
	{
		// 현재의 전체체크 버튼 상황을 거꾸로 줘서 체크하도록 함
		for(int i = 0; i < m_Grid.transform.childCount; i++)
		{
			if(m_FriendAreaPanel[i].gameObject.activeSelf == true)
			{
				// Each visible row gets the opposite of the current select-all state; the mark
				// itself flips afterwards.
				m_FriendAreaPanel[i].AllClicked(!m_Check.gameObject.activeSelf);
			}
		}

		m_Check.gameObject.SetActive(!m_Check.gameObject.activeSelf);
		
		Debug.Log("requestIds.Count : " + inviteIds.Count);
		Debug.Log("m_Check.gameObject.activeSelf : " + m_Check.gameObject.activeSelf);
	}

	public void SendButtonClicked()
	{
		StartCoroutine(CoSendButtonClicked());
	}

	public void Check()
	{
		// The select-all mark shows only when the number of checked ids equals the number of
		// friends in the shared list.
		if(inviteIds.Count == CFriendManager.m_lstInvitableFriendInfo.Count)
		{
			m_Check.SetActive(true);
		}
		else
		{
			m_Check.SetActive(false);
		}
	}

	IEnumerator CoSendButtonClicked()
	{
		if(inviteIds.Count < 1)
		{
			yield break;
		}
		
		// The array copy feeds both the invite coroutine and the server call.
		string[] sendIds = new string[inviteIds.Count];
		for(int i = 0; i < inviteIds.Count; i++)
		{
			sendIds[i] = inviteIds[i];
		}

		yield return StartCoroutine(CFriendManager.Instance.CoInviteFriend(sendIds));

        if(CFriendManager.Instance.b_InviteSuccess == true)
        {
		    CLobbyManager.THIS.MenuMode = true;

		    // Gold before the server call; the difference afterwards is shown as the invite
		    // reward.
		    int i_Gold = CUserInfo.Instance.Gold;
		
		    while(true)
		    {
			    CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
			    CLobbyManager.THIS.ShowLoadingProgress(true);
			
			    JsonOrg.JsonObject rawArg = new JsonOrg.JsonObject();
			    // The id array goes to the server as a JSON string under the key "list".
			    rawArg.Put("list", Newtonsoft.Json.JsonConvert.SerializeObject(sendIds));
			    CServerCall.Instance.Call("FriendInvite", rawArg);
			
			    int it = 0;
			    // Waits up to 300 * 0.1 s = 30 seconds for a reply; on timeout it gives the menu back
			    // and exits, leaving the friends checked.
			    while(it < 300 && CServerCall.Instance.m_ServerConnected == false)
			    {
				    yield return new WaitForSeconds(0.1f);
				    it++;
			    }
			
			    CLobbyManager.THIS.ShowLoadingProgress(false);
			
			    if(!CServerCall.Instance.m_ServerConnected)
			    {
				    CLobbyManager.THIS.MenuMode = false;
				    yield break;
			    }
			
			    CUserInfo.Instance.UpdateUserInfo(CServerCall.returned);
			
			    // 네트워크 에러시 봉쇄
			    if(CServerCall.Instance.bServerError == true)
			    {
				    // On a server error, the error panel is shown and the whole server call is
				    // repeated.
				    yield return StartCoroutine(CCoFuncEx.CoShowNetworkErrorPanel(CLobbyManager.THIS.INetworkErrorPanel));
				    continue;
			    }

			    break;
		    }
		
		    CLobbyManager.THIS.UpdateUserInfo();

            if(CFriendManager.Instance.b_InviteSuccess == true)
            {
                CLobbyManager.THIS.IResultFriendInvitePanel.InviteGold = (CUserInfo.Instance.Gold - i_Gold).ToString();

                yield return StartCoroutine(CCoFuncEx.CoShowResultFriendInvitePanel(CLobbyManager.THIS.IResultFriendInvitePanel));
            }

            // The sent friends' check marks go off with their ids.
            for(int i = 0; i < m_Grid.transform.childCount; i++)
            {
                m_FriendAreaPanel[i].AllClicked(false);
            }
            inviteIds.Clear();
            Check();
		
		    if(m_Check.gameObject.activeSelf == false && inviteIds.Count == CFriendManager.m_lstInvitableFriendInfo.Count)
		    {
			    AllCheck();
		    }
		
		    // Gives the menu back once the result has been handled.
		    CLobbyManager.THIS.MenuMode = false;
        }
    }
	
}
