/*
 * When the panel first starts, widens its BG to the screen aspect at a virtual height of 1024,
 * copies the mission name and target count into its mission view, and starts the game manager's
 * CoShowMissionPanel with false and 1.8. Start runs once per component, so enabling the panel
 * again does not refresh the mission view.
 */
using UnityEngine;

public class CMissionPanel : MonoBehaviour {
	CGameManager m_gm;
	CMissionView m_MissionView;
	
	public bool m_bOnShow;
	
	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
		m_MissionView = transform.FindChild("BG").FindChild("MissionView").GetComponent<CMissionView>();
	}
	
	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;
	}
	
	void Start() {
		UpdateControlPositions();
		
		m_MissionView.MissionName = m_gm.MissionName;
		m_MissionView.MissionTargetCount = m_gm.MissionTargetCount;

		StartCoroutine(m_gm.CoShowMissionPanel(false, 1.8f));
	}
	
	public void OnOk() {
		// The OK button is the only code here that clears m_bOnShow.
		m_bOnShow = false;
	}

	void UpdateControlPositions() {
		UIWidget bg = transform.FindChild("BG").transform.GetComponent<UIWidget>();
		{
			float newWidth = NGUITools.screenSize.x * (1024f / NGUITools.screenSize.y);
			int newIntWidth = Mathf.RoundToInt(newWidth);
			
			int offset = 2;
			bg.width = newIntWidth + offset;
		}
	}
}
