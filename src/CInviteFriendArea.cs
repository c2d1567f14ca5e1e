/*
 * Shows a row of up to two invitable friends, each with a name, a picture and a check mark, and
 * keeps the friends panel's inviteIds in step with those marks. The panel fills the row through
 * FriendInfoSet. Check1 and Check2 each toggle one friend and then let the panel update its
 * select-all mark. AllClicked sets both marks at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CInviteFriendArea : MonoBehaviour {

	CInvitableFriendInfo[] m_InvitableFriendInfos;
	
	GameObject[] m_Friend;
	UI2DSprite[] m_FriendFriendPic;
	UI2DSprite[] m_FriendCheck;
	UILabel[] m_FriendNameLabel;

	// Use this for initialization
	void Awake ()
	{
		// Index 0 refers to the "InviteFriend" child and index 1 to "InviteFriend2"; every array
		// here uses these two slots.
		m_Friend = new GameObject[2];
		m_FriendFriendPic = new UI2DSprite[2];
		m_FriendCheck = new UI2DSprite[2];
		m_FriendNameLabel = new UILabel[2];
		m_InvitableFriendInfos = new CInvitableFriendInfo[2];

		m_Friend[0] = transform.FindChild("InviteFriend").gameObject;
		m_FriendFriendPic[0] = m_Friend[0].transform.FindChild("Friend").GetComponent<UI2DSprite>();
		m_FriendCheck[0] = m_Friend[0].transform.FindChild("CheckButton").FindChild("Check").GetComponent<UI2DSprite>();
		m_FriendNameLabel[0] = m_Friend[0].transform.FindChild("NameLabel").GetComponent<UILabel>();

		m_Friend[1] = transform.FindChild("InviteFriend2").gameObject;
		m_FriendFriendPic[1] = m_Friend[1].transform.FindChild("Friend").GetComponent<UI2DSprite>();
		m_FriendCheck[1] = m_Friend[1].transform.FindChild("CheckButton").FindChild("Check").GetComponent<UI2DSprite>();
		m_FriendNameLabel[1] = m_Friend[1].transform.FindChild("NameLabel").GetComponent<UILabel>();
	}

	public void FriendInfoSet(CInvitableFriendInfo[] InvitableFriendInfos)
	{
		m_InvitableFriendInfos = InvitableFriendInfos;
		RefreshFriendInfo();
	}

	public void RefreshFriendInfo()
	{
		for(int i = 0; i < 2; i++)
		{
			// A missing friend or id hides that cell and ends the loop, so slot 1 is not looked at
			// when slot 0 is empty.
			if(m_InvitableFriendInfos[i] == null || m_InvitableFriendInfos[i].id == null)
			{
				m_Friend[i].gameObject.SetActive(false);
				return;
			}
			
			m_FriendNameLabel[i].text = m_InvitableFriendInfos[i].name;
			
			if(null != m_InvitableFriendInfos[i].picture)
			{
				m_FriendFriendPic[i].sprite2D = m_InvitableFriendInfos[i].picture;
				m_FriendFriendPic[i].height = 41;
				m_FriendFriendPic[i].width = 41;
			}
		}
	}

	public void Check1()
	{
		CheckRequest(m_InvitableFriendInfos[0].id, m_FriendCheck[0].gameObject);
		CLobbyManager.THIS.IInviteFriendsPanel.Check();
	}
	
	public void Check2()
	{
		CheckRequest(m_InvitableFriendInfos[1].id, m_FriendCheck[1].gameObject);
		CLobbyManager.THIS.IInviteFriendsPanel.Check();
	}


	public void AllClicked(bool check)
	{
		// Only visible cells change: true checks the unchecked ones and false clears the checked
		// ones, each through CheckRequest.
		if(check == true)
		{
			// 체크가 되어 있지 않았고, 친구가 있으면 체크해 줌
			if( m_FriendCheck[0].gameObject.activeSelf == false &&
			   m_Friend[0].activeSelf == true)
			{
				CheckRequest(m_InvitableFriendInfos[0].id, m_FriendCheck[0].gameObject);
			}
			
			// 체크가 되어 있지 않았고, 친구가 있으면 체크해 줌
			if( m_FriendCheck[1].gameObject.activeSelf == false &&
			   m_Friend[1].activeSelf == true)
			{
				CheckRequest(m_InvitableFriendInfos[1].id, m_FriendCheck[1].gameObject);
			}
		}
		else
		{
			// 체크되어 있으면 제거
			if( m_FriendCheck[0].gameObject.activeSelf == true &&
			   m_Friend[0].activeSelf == true)
			{
				CheckRequest(m_InvitableFriendInfos[0].id, m_FriendCheck[0].gameObject);
			}
			
			// 체크되어 있으면 제거
			if( m_FriendCheck[1].gameObject.activeSelf == true &&
			   m_Friend[1].activeSelf == true)
			{
				CheckRequest(m_InvitableFriendInfos[1].id, m_FriendCheck[1].gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Turning the mark on adds the id to inviteIds. Turning it off removes the id if present, so
	/// the mark's visibility and list membership change together.
	/// </summary>
	void CheckRequest(string id, GameObject thisObject)
	{
		if(!thisObject.activeSelf)
		{
			thisObject.SetActive(true);
			
			CLobbyManager.THIS.IInviteFriendsPanel.inviteIds.Add(id);
		}
		else
		{
			thisObject.SetActive(false);
			
			if(CLobbyManager.THIS.IInviteFriendsPanel.inviteIds.Contains(id))
			{
				CLobbyManager.THIS.IInviteFriendsPanel.inviteIds.Remove(id);
			}
		}
	}
}
