/*
 * Lists the player's invitable friends in a scroll view and lets the player pick a title mode. The
 * first Refresh that finds a non-empty CFriendManager.m_lstInvitableFriendInfo builds one row per
 * friend from the m_InviteBestFriendArea prefab, placed 100 units apart, and fills each row
 * through FriendInfoSet. An empty list shows the no-friends notice instead and builds nothing. To
 * limit how many rows are active, OnScrollUpdate runs when a drag ends. It turns on a window of
 * rows around the current scroll position and turns off rows that were in the previous window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using JsonOrg;
using SampleClassLibrary;
using MiniJSON;

public class CInviteBestFriendPanel_level : MonoBehaviour {
	GameObject m_ScrollBar;

	UIScrollView m_ScrollView;
	UIPanel m_ScrollPanel;

	/// <summary>
	/// Indices of the rows that are active now. m_ListEnabled_Old keeps the previous window so that
	/// rows which leave it can be deactivated.
	/// </summary>
	List<int> m_ListEnabled = new List<int>();
	List<int> m_ListEnabled_Old = new List<int>();

	public GameObject m_InviteBestFriendArea;

	GameObject m_NoFriendListArea;

	GameObject m_Title_dia10;
	GameObject m_Title_heartfullset;
	GameObject m_Title_moves5;

	/// <summary>
	/// One row per invitable friend, created in InitPanel. It stays null until then, so
	/// OnScrollUpdate depends on InitPanel having run first.
	/// </summary>
	CInviteBestFriendArea_level[] m_BestFriendAreaPanel;

	int mode;

	/// <summary>
	/// Set by the first InitPanel. Later Refresh calls neither rebuild nor refill the rows, even if
	/// the friend list has changed.
	/// </summary>
	bool m_bInitPanel;

	void Awake() {
		m_ScrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
		m_ScrollPanel = transform.FindChild("ScrollView").GetComponent<UIPanel>();
		m_ScrollBar = transform.FindChild("Scroll Bar").gameObject;
		m_NoFriendListArea = transform.FindChild("NoMessageListArea").gameObject;

		m_Title_dia10 = transform.FindChild("Title_dia10").gameObject;
		m_Title_heartfullset = transform.FindChild("Title_heartfullset").gameObject;
		m_Title_moves5 = transform.FindChild("Title_moves5").gameObject;

		m_ListEnabled = new List<int>();
		m_ListEnabled_Old = new List<int>();
	}

	void OnEnable() {
		m_ScrollView.onDragFinished = OnScrollUpdate;
	}

	void OnScrollUpdate() {
		float fCurrentPos = m_ScrollPanel.clipOffset.y;
		Debug.Log("OnScrollUpdate : fCurrentPos=" + fCurrentPos);

		// Rows sit at y = -100 * index, so the clip offset divided by -100 gives the index of the
		// top visible row, and the window starts 7 rows above it. Example: an offset of -1500
		// gives 15 - 7 = 8, so rows 8 to 29 are active, with the upper end capped at the last row.
		int iMin = (Mathf.RoundToInt(fCurrentPos / -100f)) - 7;
		if(iMin < 0) iMin = 0;
		int iMax = iMin + 21;
		if(iMax > m_BestFriendAreaPanel.Length - 1) iMax = m_BestFriendAreaPanel.Length - 1;
		
		Debug.LogFormat("OnScrollUpdate : iMin={0}, iMax={1}", iMin, iMax);

		// Snapshot the current window before rebuilding it, so the comparison below can find rows
		// that dropped out.
		m_ListEnabled_Old.Clear();
		for(int i = 0; i < m_ListEnabled.Count; i++) m_ListEnabled_Old.Add(m_ListEnabled[i]);

		m_ListEnabled.Clear();

		for(int i = iMin; i <= iMax; i++) {
			m_BestFriendAreaPanel[i].gameObject.SetActive(true);
			m_ListEnabled.Add(i);
			Debug.Log("m_ListEnabled[i]" + i);
		}

		// Only rows absent from the new window are hidden. Rows in both windows stay active.
		for(int i = 0; i < m_ListEnabled_Old.Count; i++) {
			if(!m_ListEnabled.Contains(m_ListEnabled_Old[i])) {
				Debug.Log("m_ListEnabled_Old[i]" + m_ListEnabled_Old[i]);
				m_BestFriendAreaPanel[m_ListEnabled_Old[i]].gameObject.SetActive(false);
			}
		}
	}

	public void Refresh() {
		if(gameObject.activeSelf == false) gameObject.SetActive(true);

		// With an empty list only the notice is shown, and m_BestFriendAreaPanel stays null.
		if(CFriendManager.m_lstInvitableFriendInfo.Count > 0) {
			m_NoFriendListArea.SetActive(false);

			InitPanel();
		} else {
			m_NoFriendListArea.gameObject.SetActive(true);	
		}
	}

	/// <summary>
	/// 0 shows the dia10 title, 1 the moves5 title and 2 the heartfullset title. Any other value is
	/// stored but leaves the titles as they were.
	/// </summary>
	public int SetMode {
		set {
			mode = value;
			if(mode == 0) {
				m_Title_dia10.SetActive(true); m_Title_heartfullset.SetActive(false); m_Title_moves5.SetActive(false);
			} else if(mode == 2) {
				m_Title_dia10.SetActive(false); m_Title_heartfullset.SetActive(true); m_Title_moves5.SetActive(false);
			} else if(mode == 1) {
				m_Title_dia10.SetActive(false); m_Title_heartfullset.SetActive(false); m_Title_moves5.SetActive(true);
			}
		}
		get {
			return mode;
		}
	}

	void InitPanel(bool bForce=false) {
		if(m_bInitPanel) return;

		m_bInitPanel = true;
		int iCount = CFriendManager.m_lstInvitableFriendInfo.Count;
		m_BestFriendAreaPanel = new CInviteBestFriendArea_level[iCount];
		Debug.Log("CFriendManager.m_lstInvitableFriendInfo.Count : " + iCount);
		
		for(int i = 0; i < iCount; i++) {
			GameObject go = NGUITools.AddChild(m_ScrollView.gameObject, m_InviteBestFriendArea);
			CInviteBestFriendArea_level component = go.GetComponent<CInviteBestFriendArea_level>();
			m_BestFriendAreaPanel[i] = component;
			// This 100-unit spacing is what the division by -100 in OnScrollUpdate assumes.
			m_BestFriendAreaPanel[i].transform.localPosition = new Vector3(0, i * -100f);

			// Rows 0 to 14 start active and are recorded as the current window. Later rows stay
			// hidden until a scroll window reaches them.
			if(i > 14) {
				m_BestFriendAreaPanel[i].gameObject.SetActive(false);
			} else {
				m_ListEnabled.Add(i);
			}
		}

		m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
		RefreshFriendAreaPanel();
	}

	void RefreshFriendAreaPanel() {
		for(int i = 0; i < m_BestFriendAreaPanel.Length; i++) 	{
			// The array was sized from this same list's count when it was built, so the guard only
			// matters if the list shrinks afterwards.
			if(i < CFriendManager.m_lstInvitableFriendInfo.Count) {
				m_BestFriendAreaPanel[i].FriendInfoSet(CFriendManager.m_lstInvitableFriendInfo[i]);
			}
		}

		m_ScrollView.ResetPosition();
	}

	public void OnCancel() {
		CGameManager.THIS.ReqShowPanel(gameObject, false, false);
	}
}
