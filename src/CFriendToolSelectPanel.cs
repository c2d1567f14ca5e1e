/*
 * Lists friends whose tools can be borrowed, one CFriendToolAreaPanel row per entry in
 * CFriendManager's friend map; for other login modes it shows a single guest row for a fixed NPC
 * entry. Refresh drives everything: it activates the panel, then either grows the row pool with
 * InitPanel and fills the rows in rank order, or shows the guest row. OnEnable resets which areas
 * are visible each time the panel is shown.
 */
using UnityEngine;

public class CFriendToolSelectPanel : MonoBehaviour 
{
	private GameObject				m_UIRoot;
	private UIScrollView			m_ScrollView;
	private UIGrid					m_Grid;
	private UIScrollBar				m_ScrollBar;
	
	public 	GameObject			m_FriendToolArea;
	private Transform				m_NoFriendListArea;
	private GameObject				m_UnConnectFacebookArea;
	
	private CFriendToolAreaPanel	m_FriendToolAreaPanel_Guest;
	private CFriendToolAreaPanel	m_FriendToolAreaPanel;
	private CFriendToolAreaPanel[]	m_FriendToolAreaPanels;
	
	private bool					m_bInitPanel;
	
	
	void Awake()
	{
		m_UIRoot					= GameObject.Find("UI Root");
		m_NoFriendListArea			= transform.FindChild("NoFriendListArea");
		
		m_UnConnectFacebookArea		= transform.FindChild("UnConnectFacebookArea").gameObject;
		m_ScrollView  				= transform.FindChild("ScrollView").GetComponent<UIScrollView>();
		m_Grid						= transform.FindChild("ScrollView").FindChild("FriendGrid").GetComponent<UIGrid>();
		m_FriendToolAreaPanel_Guest = transform.FindChild("FriendToolAreaPanel_Guest").GetComponent<CFriendToolAreaPanel>();
		m_ScrollBar					= transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();
	}

	/// <summary>
	/// Runs when Refresh activates the panel and before Refresh sets the areas, so these defaults
	/// are overridden by whichever branch follows.
	/// </summary>
	void OnEnable()
	{
		m_FriendToolAreaPanel_Guest.gameObject.SetActive(false);
		m_NoFriendListArea.gameObject.SetActive(true);
	}

	public void Refresh()
	{
		// Activating first lets Unity run Awake and OnEnable before the cached fields are used
		// below, and keeps OnEnable's reset from undoing the visibility set afterwards.
		if (this.gameObject.activeSelf == false)
		{
			this.gameObject.SetActive(true);
		}
		
		if (CUserInfo.Instance.LoginMode == CUserInfo.eLoginMode.Kakao)
		{
			m_FriendToolAreaPanel_Guest.gameObject.SetActive(false);
			m_UnConnectFacebookArea.SetActive(false);
			
			if (CFriendManager.m_mapFriendInfoEx.Count > 1)
			{
			}
			else
			{
				m_NoFriendListArea.gameObject.SetActive(false);
			}
			
			InitPanel();
			RefreshFriendToolAreaPanel();
		}
		else
		{
			m_UnConnectFacebookArea.SetActive(true);
			m_NoFriendListArea.gameObject.SetActive(false);
			ShowNPCAreaPanel_Guest();
		}
	}
	
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false);
	}
	
	private void ShowNPCAreaPanel_Guest()
	{
		CFriendInfoEx npcInfo = null;
		// Only the map entry under this fixed key is shown; if it is absent, the guest row stays
		// hidden as OnEnable left it.
		if (CFriendManager.m_mapFriendInfoEx.TryGetValue("vellaren", out npcInfo))
		{
			m_FriendToolAreaPanel_Guest.gameObject.SetActive(true);
			m_FriendToolAreaPanel_Guest.SetFriendInfo(npcInfo);
			
			m_ScrollView.ResetPosition();
			m_Grid.Reposition();
		}	
	}
	
	/// <summary>
	/// Rows are built for the friend count; when the count has grown, rows are added for the new
	/// friends and those already built are kept.
	/// </summary>
	private void InitPanel(bool bForce = false)
	{
		if (m_bInitPanel == true && m_FriendToolAreaPanels.Length >= CFriendManager.m_mapFriendInfoEx.Count)
			return;
		m_bInitPanel = true;

		Debug.Log("InitPanel : Count=" + CFriendManager.m_mapFriendInfoEx.Count);	
		// Array.Resize on a null array creates a new one, so the first call starts from 0. For
		// example, with 3 rows built and 5 friends, the array grows to 5 and only rows 3 and 4 are
		// created under the grid.
		int iBuilt = (null == m_FriendToolAreaPanels) ? 0 : m_FriendToolAreaPanels.Length;
		System.Array.Resize(ref m_FriendToolAreaPanels, CFriendManager.m_mapFriendInfoEx.Count);
		{
			for (int i = iBuilt; i < CFriendManager.m_mapFriendInfoEx.Count; i++)
			{
				GameObject friend = NGUITools.AddChild(m_Grid.gameObject, m_FriendToolArea);
				CFriendToolAreaPanel friendToolAreaPanel = friend.GetComponent<CFriendToolAreaPanel>();
				
				m_FriendToolAreaPanels[i] = friendToolAreaPanel;
			}
		}
	}

	private void RefreshFriendToolAreaPanel()
	{
		if (CFriendManager.m_mapFriendInfoEx.Count == 0)
		{
			m_NoFriendListArea.gameObject.SetActive(true);
		}
		else
		{
			m_NoFriendListArea.gameObject.SetActive(false);
			
			CFriendInfoEx subFInfoEx;
			// Rows follow rank order; the rank list is made from the map, and InitPanel keeps a
			// row for each map entry.
			for (int i = 0; i < CFriendManager.m_lstFriendsRank.Count; i++)
			{
				if (CFriendManager.m_mapFriendInfoEx.TryGetValue(CFriendManager.m_lstFriendsRank[i].id, out subFInfoEx))
				{
					// Row i shows the i-th ranked friend; a rank id missing from the map leaves
					// row i unchanged.
					CFriendToolAreaPanel friendPanel = m_FriendToolAreaPanels[i];
					friendPanel.SetFriendInfo(subFInfoEx);
				}
			}
			
			// The scroll view is reset and the grid repositioned only after all rows are filled,
			// so the layout reflects the final contents.
			m_ScrollView.ResetPosition();
			m_Grid.Reposition();
		}
	}
}
