/*
 * Shows a failed level's number and mission goal, plus friend rankings for Kakao logins. The Ready
 * button swaps this panel for the retry-level panel, and Cancel quits the level to the lobby.
 */
using UnityEngine;

public class CLevelFailedPanel : MonoBehaviour {
	CGameManager m_gm;
	UILabel m_lbLevelNo;
	CMissionView m_MissionView;

	public CLevelTopFriendsPanel m_CLevelTopFriendsPanel;

	int m_iLevelNo;
	int m_iMissionCount;
	int m_iMissionTargetCount;
	
	public int LevelNo {
		set {
			m_iLevelNo = value;
			m_lbLevelNo.text = m_iLevelNo.ToString();
		}
		get {
			return m_iLevelNo;
		}
	}
	
	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
		
		m_lbLevelNo = transform.FindChild("TitleBar").transform.FindChild("LevelNo").GetComponent<UILabel>();
		m_MissionView = transform.FindChild("MissionView").GetComponent<CMissionView>();
	}
	
	void OnEnable () {
		// Shows m_iLevelNo on each enable. Refresh replaces it with m_LevelData.level when level
		// data exists.
		LevelNo = CLevelManager.Instance.m_iLevelNo;
	}

	public void OnReadyButton() {
		// This panel is hidden first, and the retry panel is refreshed before it is shown, so it
		// opens with current data.
		CGameManager.THIS.ReqShowPanel(gameObject, false, true);	
		CGameManager.THIS.IRetryLevelPanel.Refresh();
		CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IRetryLevelPanel.gameObject, true, false);
	}

	public void OnCancel() {
		m_gm.QuitLevel(CConfigEx.eGameStauts.Lobby);
	}

	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;

		LevelNo = CLevelManager.Instance.m_LevelData.level;
		m_MissionView.MissionName = m_gm.MissionName;
		m_MissionView.MissionTargetCount = m_gm.MissionTargetCount;
		
		// Only the login mode is checked here, not whether the friend manager is connected and
		// prepared.
		if(CUserInfo.Instance.LoginMode == CUserInfo.eLoginMode.Kakao) {
			m_CLevelTopFriendsPanel.gameObject.SetActive(true);
			m_CLevelTopFriendsPanel.Refresh(LevelNo);
		} else {
			m_CLevelTopFriendsPanel.gameObject.SetActive(false);
		}
	}

}
