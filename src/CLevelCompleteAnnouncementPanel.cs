/*
 * Each time the panel is enabled, widens its BG widget to match the screen's aspect ratio at a
 * virtual height of 1024.
 */
using UnityEngine;

public class CLevelCompleteAnnouncementPanel : MonoBehaviour {
	CGameManager m_gm;

	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
	}
	
	void OnEnable() {
		UpdateControlPositions();
	}

	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;
	}

	void UpdateControlPositions() {
		UIWidget bg = transform.FindChild("BG").GetComponent<UIWidget>();
		{
			// Example: on a 1920x1080 screen, 1920 * 1024 / 1080 ≈ 1820.4, which rounds to 1820,
			// and the offset of 2 makes the width 1822.
			float newWidth = NGUITools.screenSize.x * (1024f / NGUITools.screenSize.y);
			int newIntWidth = Mathf.RoundToInt(newWidth);

			int offset = 2;
			bg.width = newIntWidth + offset;
		}
	}
}
