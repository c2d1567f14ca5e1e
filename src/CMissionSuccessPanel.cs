/*
 * Copies the current mission name and target count into the panel's mission view when Refresh is
 * called, and does nothing when no level data is loaded.
 */
using UnityEngine;

public class CMissionSuccessPanel : MonoBehaviour {
	CGameManager m_gm;
	CMissionView m_MissionView;

	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
		m_MissionView = transform.FindChild("MissionView").GetComponent<CMissionView>();

	}

	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;

		m_MissionView.MissionName = m_gm.MissionName;
		m_MissionView.MissionTargetCount = m_gm.MissionTargetCount;
	}

	void OnOk() {
		
	}

	void OnClose() {

	}

	public void OnCancel() {

	}
}
