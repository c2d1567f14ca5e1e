/*
 * Tells the player which mission resource ran short, choosing the icon, title and message in
 * Refresh from CGameManager.THIS.MissionName. Both OK and Cancel report the level as failed and
 * hide the panel.
 */
using UnityEngine;

public class CLostItemPanel : MonoBehaviour {
	UILabel m_lbTitle;
	UILabel m_lbMessage;

	UI2DSprite m_spIcon;
	UI2DSprite m_spLostIcon;

	void Awake() {
		m_lbTitle = transform.FindChild("Title").GetComponent<UILabel>();
		m_lbMessage = transform.FindChild("Message").GetComponent<UILabel>();
		m_spIcon = transform.FindChild("Icon").GetComponent<UI2DSprite>();
		m_spLostIcon = transform.FindChild("LostIcon").GetComponent<UI2DSprite>();
	}

	public string Title {
		set {
			m_lbTitle.text = value;
		}
	}

	public string Message {
		set {
			m_lbMessage.text = value;
		}
	}

	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;

		switch(CGameManager.THIS.MissionName) {
		// Score and percent missions share the block-shortage text and icon, and they hide the
		// LostIcon overlay. Treasure and set missions show it.
		case "score":
		case "percent":
			m_spLostIcon.gameObject.SetActive(false);
			m_spIcon.sprite2D  = CGameManager.THIS.m_spIconLackBlocks;

			Title		= Localization.Get("LACKofBLOCKs");
			Message 	= Localization.Get("LACKofBLOCKs_Message");
			break;

		case "treasure":
			m_spLostIcon.gameObject.SetActive(true);
			m_spIcon.sprite2D  = CGameManager.THIS.m_spIconTreasure;

			Title		= Localization.Get("LACKofTREASUREs");
			Message 	= Localization.Get("LACKofTREASUREs_Message");
			break;

		// Any mission name not listed here leaves the previous icon and texts unchanged, and only
		// the pixel-perfect resize below runs.
		case "set":
			m_spLostIcon.gameObject.SetActive(true);
			m_spIcon.sprite2D  = CGameManager.THIS.m_spIconSet;

			Title		= Localization.Get("LACKofMaps");
			Message 	= Localization.Get("LACKofMaps_Message");
			break;
		}

		// Resizes the icon widget to the native size of the sprite just assigned.
		m_spIcon.MakePixelPerfect();
	}

	public void OnOk() {
		// Cancel does the same as OK, so closing the panel always counts as a failed level.
		CGameManager.THIS.ReqLevelFailed();
		CGameManager.THIS.ReqShowPanel(gameObject, false, true);
	}

	public void OnCancel() {
		CGameManager.THIS.ReqLevelFailed();
		CGameManager.THIS.ReqShowPanel(gameObject, false, true);
	}
}
