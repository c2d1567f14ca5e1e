using UnityEngine;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;

/// <summary>
/// Friend list screen. It shows ranked friend rows when connected, and otherwise the guest view
/// with an NPC row.
/// </summary>
public class CFriendListPanel : MonoBehaviour
{
	private GameObject				m_UIRoot;
	private UIScrollView			m_ScrollView;
	private UIGrid					m_Grid;
	private UIScrollBar				m_ScrollBar;

	public GameObject				m_FriendArea;
	private Transform 				m_NoFriendListArea;

	private GameObject				m_UnConnectFacebookArea;

	CFriendAreaPanel				m_FriendAreaPanel_Guest;

	private List< CFriendAreaPanel >	m_lstFriendAreaPanel;

	public bool						m_bInitPanel;
	
	void Awake()
	{
		m_UIRoot				= GameObject.Find("UI Root");

		m_NoFriendListArea			= transform.FindChild("NoFriendListArea");
		m_UnConnectFacebookArea		= transform.FindChild("UnConnectFacebookArea").gameObject;

		m_ScrollView			= transform.FindChild("ScrollView").GetComponent<UIScrollView>();
		m_Grid					= transform.FindChild("ScrollView").FindChild("FriendGrid").GetComponent<UIGrid>();
		m_FriendAreaPanel_Guest	= transform.FindChild("FriendAreaPanel_Guest").GetComponent<CFriendAreaPanel>();

		m_ScrollBar				= transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();

		m_lstFriendAreaPanel	= new List< CFriendAreaPanel >();
	}

	void OnEnable()
	{
		m_NoFriendListArea.gameObject.SetActive(true);
	}
	
	public void Refresh()
	{
		if(false == gameObject.activeSelf)
			gameObject.SetActive(true);

		if ( true == CFriendManager.IsConnectedAndPrepared )
		{
			// 게스트 패널 숨김
			m_FriendAreaPanel_Guest.gameObject.SetActive(false);
			m_UnConnectFacebookArea.SetActive(false);

			// With one entry or fewer, the empty-list area is hidden here, but
			// RefreshFriendAreaPanel below sets it again from the count.
			if(1 >= CFriendManager.m_mapFriendInfoEx.Count)
			{
				m_NoFriendListArea.gameObject.SetActive(false);
			}

			// Rows are created for the map count; friends added later get rows on the next refresh.
			InitPanel(false);

			RefreshFriendAreaPanel();
		}
		else
		{
			Debug.Log("Refresh false");

			m_UnConnectFacebookArea.SetActive(true);

			m_NoFriendListArea.gameObject.SetActive(false);

			// Dynamic rows are destroyed in guest mode and m_bInitPanel is cleared, so a later
			// connected refresh creates them again.
			ResetPanel();
			ShowNPCAreaPanel_Guest();
		}
	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}

	void ShowNPCAreaPanel_Guest()
	{
		CFriendInfoEx	npcInfo;
		// The guest view shows only the "vellaren" entry. If it is absent, no row appears.
		if ( CFriendManager.m_mapFriendInfoEx.TryGetValue ( "vellaren", out npcInfo ) )
		{
			m_FriendAreaPanel_Guest.gameObject.SetActive(true);
		
			m_FriendAreaPanel_Guest.SetFriendInfo(npcInfo, 0);
			
			m_ScrollView.ResetPosition();
			m_Grid.Reposition();
		}
	}
	
	
	private void ResetPanel()
	{
		if ( 0 < m_lstFriendAreaPanel.Count )
		{
			for(int i = 0; i < m_lstFriendAreaPanel.Count; ++i)
			{
				if ( null != m_lstFriendAreaPanel[i].gameObject )
				{
					Object.Destroy( m_lstFriendAreaPanel[i].gameObject );
				}
			}
			
			m_lstFriendAreaPanel.Clear();
		}
		m_bInitPanel = false;
	}
	
	private void InitPanel(bool bForce = false)
	{
		if( true == m_bInitPanel && m_lstFriendAreaPanel.Count >= CFriendManager.m_mapFriendInfoEx.Count )
			return;

		m_bInitPanel = true;

		Debug.Log("InitPanel : Count=" + CFriendManager.m_mapFriendInfoEx.Count);

		// Rows already made are kept; only the missing ones are added.
		for (int i=m_lstFriendAreaPanel.Count; i<CFriendManager.m_mapFriendInfoEx.Count; ++i)
		{
			GameObject goTemp = NGUITools.AddChild(m_Grid.gameObject, m_FriendArea);
			
			CFriendAreaPanel friendArea = goTemp.GetComponent<CFriendAreaPanel>();
			
			m_lstFriendAreaPanel.Add( friendArea );
		}
	}
	
	private void RefreshFriendAreaPanel()
	{
		Debug.Log("!!!!!!!!!!!! ShowFriendAreaPanel :" + CFriendManager.m_mapFriendInfoEx.Count);

		if(CFriendManager.m_mapFriendInfoEx.Count == 0 )
		{
			m_NoFriendListArea.gameObject.SetActive(true);
		}
		else
		{
			m_NoFriendListArea.gameObject.SetActive(false);

			if( 0 == m_lstFriendAreaPanel.Count )
				return;
			
			// Rows are filled in ranking order. This indexes the row list by rank position; the rank
			// list is made from the map, and InitPanel keeps a row for each map entry.
			for (int i=0; i < CFriendManager.m_lstFriendsRank.Count; ++i)
			{
				CFriendInfoEx	info;
				if ( CFriendManager.m_mapFriendInfoEx.TryGetValue ( CFriendManager.m_lstFriendsRank[i].id, out info ) )
				{
					CFriendAreaPanel		areaPanel = m_lstFriendAreaPanel[i];
					areaPanel.SetFriendInfo( info, i);
				}
			}
			
			m_ScrollView.ResetPosition();
			m_Grid.Reposition();
		}
	}
}
