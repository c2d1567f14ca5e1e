/*
 * Fills one friend row with the friend's name, rank, last completed level and a 42 by 42 picture,
 * plus up to three tool slots from the friend's slot data. SetFriendInfo draws at once, so it must
 * come after Awake has cached the children. OnToolSelected closes the friend tool select panel and
 * refreshes the open-level panel's friend tool slot when that panel is active.
 */
using UnityEngine;

public class CFriendToolAreaPanel : MonoBehaviour 
{
	private CFriendInfoEx				m_FriendInfoEx;
	private CFriendInventoryToolSlot[]	m_ToolSlot;

	private UILabel						m_NameLabel;
	private UILabel						m_RankLabel;
	private UILabel						m_LevelLabel;
	private UI2DSprite					m_LevelIcon;
	private UI2DSprite					m_FriendPicture;

	private CFriendSelectSlot			m_FriendSelectedSlot;

	void Awake()
	{
		m_ToolSlot 			= new CFriendInventoryToolSlot[3];

		m_FriendPicture		= transform.FindChild("FriendPicture").GetComponent<UI2DSprite>();
		m_NameLabel			= transform.FindChild("NameLabel").GetComponent<UILabel>();
		m_RankLabel			= transform.FindChild("RankLabel").GetComponent<UILabel>();
		m_LevelLabel		= transform.FindChild("LevelLabel").GetComponent<UILabel>();		

		m_ToolSlot[0]		= transform.FindChild("ToolSlot1").GetComponent<CFriendInventoryToolSlot>();
		m_ToolSlot[1]		= transform.FindChild("ToolSlot2").GetComponent<CFriendInventoryToolSlot>();
		m_ToolSlot[2]		= transform.FindChild("ToolSlot3").GetComponent<CFriendInventoryToolSlot>();

		
	}
	
	public void SetFriendInfo(CFriendInfoEx friendInfoex)
	{
		m_FriendInfoEx = friendInfoex;
		RefreshFriendInfo();
	}

	private void RefreshFriendInfo()
	{
		Debug.Log("CFriendAreaPanel : RefreshFriendInfo");

		m_NameLabel.text 			= m_FriendInfoEx.name;
		m_RankLabel.text				= m_FriendInfoEx.GetRank().ToString();
		m_LevelLabel.text			= m_FriendInfoEx.lastComplete.ToString();

		m_FriendPicture.sprite2D	= m_FriendInfoEx.picture;
		m_FriendPicture.height	= 42;
		m_FriendPicture.width		= 42;
		
		// slotData is keyed 1 to 3 while the slot array runs 0 to 2, so key i + 1 feeds slot i; a
		// missing key leaves that slot as it was.
		for (int i = 0; i < 3; i++)
		{
			CFriendSlotInfo friendSlotInfo = null;
			
			if (m_FriendInfoEx.slotData.TryGetValue(i + 1, out friendSlotInfo))
			{
				m_ToolSlot[i].SetFriendSlotInfo(m_FriendInfoEx, friendSlotInfo, i + 1);
			}
		}
	}

	public void OnToolSelected()
	{
		if (null != this.transform.parent)
		{
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IFriendToolSelectPanel.gameObject, false);

			if (null != CLobbyManager.THIS.m_COpenLevelPanel && CLobbyManager.THIS.m_COpenLevelPanel.gameObject.activeSelf == true)
			{
				CLobbyManager.THIS.m_COpenLevelPanel.RefreshFriendToolSlot();
			}
		}
	}
}
