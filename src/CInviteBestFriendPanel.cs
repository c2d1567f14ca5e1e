/*
 * Lists the shared invitable friends as CInviteBestFriendArea rows stacked 100 units apart in a
 * scroll view, and keeps only the rows near the view active. Refresh shows the panel, sets the
 * diamond label and builds the rows through InitPanel. SetMode picks the visible title and is
 * copied into every row, so each row grants the reward for that mode. When a drag ends,
 * OnScrollUpdate recomputes the window of active rows from the clip offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class CInviteBestFriendPanel : MonoBehaviour {
    /// <summary>
    /// Number of rows kept active before the first visible row; it also sizes the active window.
    /// </summary>
    const int ASKCOUNT = 7;
	UIScrollView m_ScrollView;
	UIPanel m_ScrollPanel;
	GameObject m_ScrollBar;
	/// <summary>
	/// Indices of the active rows; m_ListEnabled_Old holds the previous set, so rows that leave the
	/// window can be turned off.
	/// </summary>
	List<int> m_ListEnabled;
	List<int> m_ListEnabled_Old;

	public GameObject m_InviteBestFriendArea;
	GameObject m_NoFriendListArea;

	GameObject m_Title_dia10;
	GameObject m_Title_heartfullset;
	GameObject m_Title_moves5;

	CInviteBestFriendArea[] m_BestFriendAreaPanel;

	public UILabel m_lbDiaCount;

	void Awake()
	{
		m_ScrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
		m_ScrollPanel = transform.FindChild("ScrollView").GetComponent<UIPanel>();
		m_ScrollBar = transform.FindChild("Scroll Bar").gameObject;

		m_NoFriendListArea = transform.FindChild("NoMessageListArea").gameObject;

		m_Title_dia10 = transform.FindChild ("Title_dia10").gameObject;
		m_Title_heartfullset = transform.FindChild ("Title_heartfullset").gameObject;
		m_Title_moves5 = transform.FindChild ("Title_moves5").gameObject;

		m_ListEnabled = new List<int>();
		m_ListEnabled_Old = new List<int>();
	}

	void OnEnable()
	{
		m_ScrollView.onDragFinished = OnScrollUpdate;
	}

	void OnScrollUpdate()
	{
		float offsetPos = m_ScrollPanel.clipOffset.y;
		
		// Rows sit 100 units apart, so an offset of -1500 maps to row 15; subtracting ASKCOUNT
		// gives a start of 8. Near the top, the start is clamped to 0.
		int i_EnableStartPos = Mathf.RoundToInt(offsetPos/-100f) - ASKCOUNT;
		if(i_EnableStartPos < 0)
		{
			i_EnableStartPos = 0;
		}
		
		// The window spans 21 rows, so a start of 8 gives an end of 29, capped at the row count.
		int i_EnableEndPos = i_EnableStartPos + 2*ASKCOUNT + 7;
		if(i_EnableEndPos > m_BestFriendAreaPanel.Length)
		{
			i_EnableEndPos = m_BestFriendAreaPanel.Length;
		}
		
		
		// 오래된 리스트 정보를 설정
		// 현재 실행 중인 객체들의 인덱스를 리스트에 저장한다.
		m_ListEnabled_Old.Clear();
		for(int i = 0; i < m_ListEnabled.Count; i++)
		{
			m_ListEnabled_Old.Add(m_ListEnabled[i]);
		}
		
		// 실행중인 객체 리스트를 초기화한다.
		m_ListEnabled.Clear();
		for(int i = i_EnableStartPos; i < i_EnableEndPos; i++)
		{
			m_BestFriendAreaPanel[i].gameObject.SetActive(true);
			m_ListEnabled.Add(i);
		}
		
		// Turns off rows that were active before and fall outside the new window; rows in both
		// sets stay on.
		for(int i = 0; i < m_ListEnabled_Old.Count; i++)
		{
			if(!m_ListEnabled.Contains(m_ListEnabled_Old[i]))
			{
				m_BestFriendAreaPanel[m_ListEnabled_Old[i]].gameObject.SetActive(false);
			}
		}
	}
	
	public void Refresh()
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		if (CUserInfo.Instance.EventMode == 1) //event
			m_lbDiaCount.text = "50 다이아";
		else
			m_lbDiaCount.text = "10 다이아";
		
		int i_ResourceCount = CFriendManager.m_lstInvitableFriendInfo.Count;
		
		if(i_ResourceCount > 0)
		{
			m_NoFriendListArea.SetActive(false);
			InitPanel();
		}
		else
		{
			m_NoFriendListArea.gameObject.SetActive(true);
		}
	}

	int mode;
	public int SetMode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
			// Any other mode value leaves the three titles as they were.
			if(mode == (int)CResultFriendInvitePanel.ResultFriendInMode.bestfriend)
			{
				m_Title_dia10.SetActive(true);
				m_Title_heartfullset.SetActive(false);
				m_Title_moves5.SetActive(false);
			}
			else if(mode == (int)CResultFriendInvitePanel.ResultFriendInMode.heart)
			{
				m_Title_dia10.SetActive(false);
				m_Title_heartfullset.SetActive(true);
				m_Title_moves5.SetActive(false);
			}
			else if(mode == (int)CResultFriendInvitePanel.ResultFriendInMode.moves5)
			{
				m_Title_dia10.SetActive(false);
				m_Title_heartfullset.SetActive(false);
				m_Title_moves5.SetActive(true);
			}
		}

	}

	bool m_bInitPanel = false;
	void InitPanel(bool bForce = false)
	{
		// Rows are built only on the first call. Later calls only copy the current mode into the
		// existing rows, so the row count stays at the list size seen the first time.
		if(m_bInitPanel)
		{
			for(int i=0; i< m_BestFriendAreaPanel.Length; ++i)
			{
				m_BestFriendAreaPanel[i].m_iSetMode = SetMode;
			}

			return;
		}
		
		m_bInitPanel = true;
		
		int i_Count = CFriendManager.m_lstInvitableFriendInfo.Count;
		m_BestFriendAreaPanel = new CInviteBestFriendArea[i_Count];
		
		m_ListEnabled.Clear();
		for(int i = 0; i < i_Count; i++)
		{
			GameObject NewSlot = NGUITools.AddChild(m_ScrollView.gameObject, m_InviteBestFriendArea);
			CInviteBestFriendArea newElement = NewSlot.GetComponent<CInviteBestFriendArea>();
			m_BestFriendAreaPanel[i] = newElement;
			
			m_BestFriendAreaPanel[i].transform.localPosition = new Vector3(0f, i* -100);
			
			// Rows 0 to 14 start active and are recorded in m_ListEnabled; later rows start hidden
			// until scrolling reaches them.
			if((ASKCOUNT * 2) < i)
			{
				m_BestFriendAreaPanel[i].gameObject.SetActive(false);
			}
			else
			{
				m_ListEnabled.Add(i);
			}
		}
		
		m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
		RefreshFriendAreaPanel();
	}
	
	void RefreshFriendAreaPanel()
	{
		for(int i = 0; i< m_BestFriendAreaPanel.Length; ++i)
		{
			m_BestFriendAreaPanel[i].m_iSetMode = SetMode;

			if( i < CFriendManager.m_lstInvitableFriendInfo.Count)
			{
				m_BestFriendAreaPanel[i].FriendInfoSet(CFriendManager.m_lstInvitableFriendInfo[i]);
			}
		}

		m_ScrollView.ResetPosition();
	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}

}
