/*
 * Drives one lobby menu button: it keeps its look in step with user state and forwards clicks to
 * CLobbyMenu with its MenuIndex. Refresh runs on every enable and whenever CLobbyMenu calls it.
 * Slot 1 shows a message count badge, and slot 7 hides itself once the matching best-friend send
 * flag is set.
 */
using UnityEngine;

public class CMenuSlot : MonoBehaviour {
	CLobbyManager m_gm;
	CLobbyMenu m_LobbyMenu;
	
	public GameObject m_fxHighlight;

	public int MenuIndex;
	[HideInInspector] public bool m_bMenuClosed = false;
	[HideInInspector] public bool m_bMenuDisabled = false;
	[HideInInspector] public bool m_bMenuSelected = false;
	
	void Awake() {
		// Finds the menu by the object name LobbyMenu; the scene must contain it for clicks to
		// work.
		m_LobbyMenu = GameObject.Find("LobbyMenu").GetComponent<CLobbyMenu>();
	}
	
	void OnEnable() {
		Refresh();
	}
	
	public void Refresh() {
		if( MenuIndex == 1 )
		{
			Debug.Log("CMenuSlot : MenuIndex == 1 : m_UserMessage.Count : " + CUserInfo.Instance.m_UserMessage.Count);
			// Shows the icon's back badge only when messages exist, and its label caps at 99, so
			// 150 messages show as 99.
			if(CUserInfo.Instance.m_UserMessage.Count > 0) {
				Transform t = this.transform.FindChild("icon").FindChild("back");
				t.gameObject.SetActive(true);
				UILabel lb = t.FindChild("Label").GetComponent<UILabel>();
				
				int count = CUserInfo.Instance.m_UserMessage.Count;
				if ( 99 < count ) {
					count = 99;
				}
				
				lb.text = count.ToString();
			} else {
				Transform t = this.transform.FindChild("icon").FindChild("back");
				t.gameObject.SetActive( false );
			}
		}
		else if( MenuIndex == 7 )
		{
			// In event mode 1 the slot follows BestFriendSendComplete50, in any other mode
			// BestFriendSendComplete; the slot stays shown while that flag is false.
			if( CUserInfo.Instance.EventMode == 1 )
				gameObject.SetActive( ! CUserInfo.Instance.BestFriendSendComplete50 );
			else
				gameObject.SetActive( ! CUserInfo.Instance.BestFriendSendComplete );
		}
	}
	
	/// <summary>
	/// Called by the UI click event message; it passes MenuIndex on to the menu.
	/// </summary>
	void OnClick() {
		OnMenuSlotClick();
	}
	
	void OnMenuSlotClick() {
		m_LobbyMenu.OnMenuSlotClicked(MenuIndex);
	}
}
