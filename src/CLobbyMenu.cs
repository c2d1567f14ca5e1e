/*
 * Runs the lobby menu: it collects its CMenuSlot children and slides itself between a shown and a
 * hidden position. It also turns a slot's menu index into opening a panel through CLobbyManager.
 * Each CMenuSlot forwards its click here with its MenuIndex, and OnMenuSlotClicked refreshes the
 * target panel before asking CLobbyManager to show it.
 */
using UnityEngine;

public class CLobbyMenu : MonoBehaviour {
	// The slots that the code names: 7 is the best-friend invite.
	public enum ESlotKind { invite = 7 }

	/// <summary>
	/// Filled from child order on every enable, so its indexes follow the hierarchy, not each
	/// slot's MenuIndex.
	/// </summary>
	public CMenuSlot[] m_MenuSlots;
	
	Vector3 m_posShow = Vector3.zero;
	Vector3 m_posHide = Vector3.zero;
	
	void Awake() {
	}
	
	void OnEnable () {
		m_MenuSlots = transform.GetComponentsInChildren<CMenuSlot>();
	}
	
	void Start () {
		// The shown position is wherever the menu sits at start; the hidden one keeps x and z and
		// sets y to -565 (-487.5 - 7.5 - 70).
		m_posShow = transform.localPosition;
		m_posHide = transform.localPosition;
		m_posHide.y = -487.5f - 7.5f - 70;
	}

	public void Refresh()
	{
		Debug.Log("CLobbyMenu : Refresh");
		// Refreshes only the second slot in child order. CMenuSlot.Refresh acts only for MenuIndex
		// 1 and 7, so only that slot's badge or visibility updates.
		m_MenuSlots[1].Refresh();
	}
		
	/// <summary>
	/// bInstant snaps straight to the target position; otherwise LeanTween moves there over 0.25
	/// seconds.
	/// </summary>
	public void Show(bool bShow, bool bInstant = false) {
		if (bShow) {
			if (bInstant) {
				transform.localPosition = m_posShow;
			}
			else
			{
				LeanTween.moveLocal( this.gameObject, m_posShow, 0.25f );
			}
		}
		else
		{
			if (bInstant) {
				transform.localPosition = m_posHide;
			}
			else
			{
				LeanTween.moveLocal( this.gameObject, m_posHide, 0.25f );
			}
		}
	}
	
	public void OnMenuSlotClicked(int iMenuIndex) {
		Debug.Log("OnMenuSlotClicked : iMenuIndex=" + iMenuIndex);
		
		// Indexes 3 and 6, and any unlisted index, do nothing; each other case refreshes its panel
		// before showing it.
		switch(iMenuIndex) {
		case 0:	// Shop
			CLobbyManager.THIS.ICostumeMarketPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ICostumeMarketPanel.gameObject, true);
			break;
		case 1:	// Message
			CLobbyManager.THIS.IMessagePanel.Refresh(true);
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IMessagePanel.gameObject, true);
			break;
		case 2:	// 마켓
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IMarketPanel.gameObject, true);
			break;
		case 3:	// 랭킹
			break;
		case 4:	// 설정
			CLobbyManager.THIS.IOptionPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IOptionPanel.gameObject, true);
			break;
		case 5:	// 친구초대
			// Friend invites open only when CFriendManager reports it is connected and prepared;
			// otherwise the click is ignored.
			if( CFriendManager.IsConnectedAndPrepared )
			{
				CLobbyManager.THIS.IInviteFriendsPanel.Refresh();
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInviteFriendsPanel.gameObject, true);
			}
			break;
		case 6: // 크리스탈 교환
			break;
		case 7:	// Best Friend 초대
			// The invite panel is switched to best-friend mode first, then refreshed and shown.
			CLobbyManager.THIS.IInviteBestFriendsPanel.SetMode = (int)CResultFriendInvitePanel.ResultFriendInMode.bestfriend;
			CLobbyManager.THIS.IInviteBestFriendsPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInviteBestFriendsPanel.gameObject, true);
			break;
		}
	}
}
