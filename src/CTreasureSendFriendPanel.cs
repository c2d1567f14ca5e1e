/*
 * Lists the player's friends as rows in a scrolling grid. On first enable, InitPanel builds one
 * row from the m_TreasureSendFriendArea template for each entry in
 * CFriendManager.m_mapFriendInfoEx. RefreshFriendAreaPanel then copies the map's values in
 * enumeration order and hands each one to a row. The build runs once per component, so the row
 * count stays at the friend count seen at that first call. Refresh shows the panel; when there are
 * no friends, it shows the empty-list area and hides the send button.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTreasureSendFriendPanel : MonoBehaviour {

	public List<string> inviteIds;

	CLobbyManager m_lm;

	GameObject m_ScrollBar;					// Scroll VIEW Bar
	UIScrollView m_ScrollView;				// Scroll VIEW Panel
	UIGrid m_Grid;							// Scroll VIEW Grid
	GameObject m_SendButton;				// Send Button
	public GameObject m_TreasureSendFriendArea;	// 한 열의 친구정보

	GameObject m_NoFriendListArea;			// 친구 리스트가 없을 경우

	private List<CFriendInfoEx> friendInfoList;
	CTreasureSendFriendArea[] m_FriendAreaPanel;	// 친구 리스트들
	
	public int TreasureCheckCount;
	
	bool m_bInitPanel = false;
	
	void Awake() {
		// All child lookups are by name; the empty-list area is the child named NoMessageListArea.
		inviteIds = new List<string> ();

		m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
		m_ScrollBar = transform.FindChild ("Scroll Bar").gameObject;
		m_ScrollView = transform.FindChild ("ScrollView").GetComponent<UIScrollView>();
		m_Grid = m_ScrollView.transform.FindChild ("Grid").GetComponent<UIGrid>();
		m_SendButton = transform.FindChild ("SendButton").gameObject;
		m_NoFriendListArea = transform.FindChild ("NoMessageListArea").gameObject;
	}

	void OnEnable() {
		// The counter starts again at 0 every time the panel is enabled.
		TreasureCheckCount = 0;

		InitPanel();
	}
	
	public void Refresh() {

		if( !gameObject.activeSelf )
		{
			// Activating an inactive panel runs OnEnable, which builds the rows before the checks
			// below.
			gameObject.SetActive( true );
		}

		if (CFriendManager.m_mapFriendInfoEx.Count > 0) 
		{
			m_Grid.repositionNow = true;
			m_NoFriendListArea.SetActive (false);

			// InitPanel returns at once when rows already exist, so this call does not rebuild
			// them.
			InitPanel( );
		}
		else
		{
			m_NoFriendListArea.gameObject.SetActive (true);

			m_SendButton.SetActive (false);
		}
	}
	
	public void OnCancel() {
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ITreasureSendFriendPanel.gameObject, false);
	}
	
	/// <summary>
	/// The m_bInitPanel flag makes the build run only once; with zero friends it still sets the
	/// flag and creates an empty row array.
	/// </summary>
	void InitPanel( bool bForce = false ) {
		if( this.m_bInitPanel ) {
			return;
		}
		this.m_bInitPanel = true;

		int iInvitable = CFriendManager.m_mapFriendInfoEx.Count;
		// One row per friend: with 5 friends, 5 rows are added under the grid and kept in
		// m_FriendAreaPanel.
		m_FriendAreaPanel = new CTreasureSendFriendArea[ iInvitable ];

		for (int i=0; i<iInvitable; i++) {
			GameObject g = NGUITools.AddChild (m_Grid.gameObject, m_TreasureSendFriendArea);
			CTreasureSendFriendArea fa = g.GetComponent<CTreasureSendFriendArea>();
			m_FriendAreaPanel[i] = fa;
		}

		// Fills the rows first, then lays out the grid and moves the scroll view back to its
		// start.
		RefreshFriendAreaPanel();

		m_Grid.GetComponent<UIGrid>().Reposition();
		m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
	}
	
	void RefreshFriendAreaPanel() {
		Debug.Log("RefreshFriendAreaPanel");
		
		// There is nothing to fill before the build, or when there are no friends or no rows.
		if(!m_bInitPanel) {
			return;
		}
		if (CFriendManager.m_mapFriendInfoEx.Count == 0) {
			return;
		}
		if (m_FriendAreaPanel.Length == 0) {
			return;
		}
		
		friendInfoList = new List<CFriendInfoEx>();
		friendInfoList.Clear();

		// Map values are taken in dictionary enumeration order, so row i shows the i-th friend
		// enumerated.
		foreach( KeyValuePair<string, CFriendInfoEx> pair in CFriendManager.m_mapFriendInfoEx )
		{
			friendInfoList.Add(pair.Value);
		}
		
		if (1 > friendInfoList.Count) {
			m_NoFriendListArea.gameObject.SetActive (true);
		}
		
		// 넘어온 친구의 번호대로 프리팹 리스트들 갱신 
		for( int i=0; i<m_Grid.transform.childCount; i++ )	// Grid(parent)의 갯수만큼 반복
		{
			// Only rows with a matching friend are filled; any other grid children are left as
			// they were.
			if( i < friendInfoList.Count )	// 넘겨받은 친구의 갯수만근 반복
			{
				m_FriendAreaPanel[i].FriendInfoSet(friendInfoList[i]);
			}
		}

		m_ScrollView.ResetPosition();
		m_Grid.Reposition();
	}
}
