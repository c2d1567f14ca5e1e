/*
 * Shows one equipped-tool slot: a lock when the slot is not open, otherwise the equipped tool's
 * icon or an add button. In SelectSlotMode 0 a click views or changes the tool; in mode 1 it only
 * records the slot index and sends OnInventoryToolSlotClick to the owner. Refresh reads
 * m_ToolSlotInfo, which the owning panel must assign first. Lock stores the flag that AddTool uses
 * and then redraws.
 */
using UnityEngine;

public class CInventoryToolSlot : MonoBehaviour {
	
	// 0 : ToolInfo에 보여주기
	// 1 : Select Tool
	public int SelectSlotMode = 0;

	[HideInInspector]
	public Transform m_Owner = null; 
	
	private 	UI2DSprite 	m_Lock;
	private 	UI2DSprite 	m_ToolChangeButton;
	private 	UI2DSprite	m_AddToolButton;
	private 	UI2DSprite 	m_ToolIcon;
	
	public CToolSlotInfo m_ToolSlotInfo = null; 
	
	private bool m_bLock = false;

	void Awake()
	{
		m_ToolIcon = transform.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		
		m_Lock = transform.FindChild("Lock").GetComponent<UI2DSprite>();
		m_ToolChangeButton = transform.FindChild("ToolChangeButton").GetComponent<UI2DSprite>();
		m_AddToolButton = transform.FindChild("AddToolButton").GetComponent<UI2DSprite>();
		
		if (null != m_ToolChangeButton)
		{
			m_ToolChangeButton.gameObject.SetActive(false);
		}
	}
	
	public void Refresh()
	{
		// A null slot info, or a slotOpend of 0, goes to the locked look at the bottom.
		if (null != m_ToolSlotInfo && m_ToolSlotInfo.slotOpend != 0)
		{
			if (null != m_Lock)
			{
				m_Lock.gameObject.SetActive(false);
			}
			
			// A negative slotIndex only hides the lock and leaves the icon and buttons unchanged.
			if (0 <= m_ToolSlotInfo.slotIndex)
			{
				// Uses the same id times 100 plus rank key as the inventory slots; an id of 0
				// means nothing is equipped.
				int key = m_ToolSlotInfo.itemId * 100 + m_ToolSlotInfo.itemRank;
				
				if (m_ToolSlotInfo.itemId != 0 && CInventory.Instance.m_mapItemInfo.ContainsKey(key))
				{
					CItemInfo iteminfo = CInventory.Instance.m_mapItemInfo[key];
					
					if (null != iteminfo && null != m_ToolIcon)
					{
						m_ToolIcon.sprite2D = CAssetBundleManager.GetSprite(iteminfo.iconName);
						m_ToolIcon.gameObject.SetActive(true);
						
						// In mode 1 the change and add buttons are left as they are, and only the
						// icon changes.
						if (SelectSlotMode != 1)
						{
							if (null != m_ToolChangeButton)
							{
								m_ToolChangeButton.gameObject.SetActive(true);
							}
							
							if (null != m_AddToolButton)
							{
								m_AddToolButton.gameObject.SetActive(false);
							}
						}
					}	
				}
				else
				{
					if(null != m_ToolIcon)
					{
						m_ToolIcon.gameObject.SetActive(false);						
						
						if (SelectSlotMode != 1)
						{
							// 장착되어 있는 아이템이 없음!!
							if (null != m_ToolChangeButton)
							{
								m_ToolChangeButton.gameObject.SetActive(false);
							}
							
							if (null != m_AddToolButton)
							{
								m_AddToolButton.gameObject.SetActive(true);
							}
						}
					}
				}
			}
		}
		else
		{
			if(null != m_Lock)
			{
				m_Lock.gameObject.SetActive(true);
			}
			
			if (null != m_AddToolButton)
			{
				m_AddToolButton.gameObject.SetActive(true);
			}
			
			if (null != m_ToolChangeButton)
			{
				m_ToolChangeButton.gameObject.SetActive(false);
			}
			
			if(null != m_ToolIcon)
			{
				m_ToolIcon.gameObject.SetActive(false);
			}
		}
	}
	
	
	public void Lock(bool bLock)
	{
		m_bLock = bLock;
        // Refresh then sets the lock again from the slot info, showing it for a closed or missing
        // slot and hiding it for an open one. So the visible lock follows slotOpend, while m_bLock
        // decides what AddTool does.
        m_Lock.gameObject.SetActive(bLock);
		Refresh();
		
	}
	
	public void AddTool()
	{
		// A locked slot asks to open the slot instead of opening the tool select panel.
		if (m_bLock)
		{
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IOpenSlotQuestionPanel.gameObject, true);
		}
		else
		{
			ToolChange();
		}
	}
	
	public void ToolChange()
	{
		if (null == m_ToolSlotInfo)
		{
			return;
		}
		
		// Stores the slot being changed in the shared inventory selection before the tool select
		// panel is refreshed and shown; a null slot info does nothing.
		CInventory.Instance.SelectedSlotIndex = m_ToolSlotInfo.slotIndex;
		CLobbyManager.THIS.IToolSelectPanel.Refresh();
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IToolSelectPanel.gameObject, true);
	}

	public void OnToolClick()
	{
		if (null == m_ToolSlotInfo)
			return;
		
		if (0 == m_ToolSlotInfo.slotOpend)
			return;
		
		if (0 == SelectSlotMode)
		{
			// 장착된 아이템의 정보 보여주기
			int key = m_ToolSlotInfo.itemId * 100 + m_ToolSlotInfo.itemRank;
			// With nothing equipped, or an unknown key, a click goes to the tool select panel
			// instead of the info panel.
			if (0 == m_ToolSlotInfo.itemId || !CInventory.Instance.m_mapItemInfo.ContainsKey(key))
			{
				ToolChange();
				return;
			}
			
			CInventory.Instance.SelectedSlotIndex = m_ToolSlotInfo.slotIndex;
			
			CLobbyManager.THIS.IToolInfoPanel.SelectedItemIndex = m_ToolSlotInfo.itemIndex;
			// The info panel opens for the equipped item without the setting button.
			CLobbyManager.THIS.IToolInfoPanel.HasSettingButton = false;
			
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IToolInfoPanel.gameObject, true);
		}
		else if (1 == SelectSlotMode)
		{
			// 아이템 선택
			if (null == m_ToolSlotInfo)
				return;
			
			if (null == m_Owner)
				return;
			
			CInventory.Instance.SelectedSlotIndex = m_ToolSlotInfo.slotIndex;
			m_Owner.SendMessage("OnInventoryToolSlotClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
