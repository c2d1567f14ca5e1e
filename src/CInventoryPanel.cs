/*
 * Shows the player's inventory as rows of four item slots, plus the equipped tool slots. Refresh
 * activates the panel, refreshes inventory data and builds the rows once through Initialize. It
 * then updates the tool slots, their locks and every item cell from CInventory. Item clicks come
 * back through OnItemSelectClick, which opens the tool info panel for the selected item.
 */
using UnityEngine;

public class CInventoryPanel : MonoBehaviour 
{
	public CInventoryToolSlot[]	m_ToolSlot;
	
	private CInvenLine[] 		m_InvenLines;
	
	private GameObject 			m_Grid = null;
	
	public bool                 m_bInitialized = false;

	// Use this for initialization
	void Awake () 
	{
		m_Grid = transform.FindChild("ScrollView").FindChild("Grid").gameObject;
	}

	public void Initialize(bool bForce = false)
	{
		// Passing bForce builds the rows again even when they were already built.
		if (!bForce && m_bInitialized)
		{
			return;
		}
		m_bInitialized = true;
		
		// There is one row per unit of InventorySize, four cells each, and item n goes to row n /
		// 4, column n % 4. For example, with 10 items and size 3, cells 10 and 11 get null.
		m_InvenLines = new CInvenLine[CInventory.Instance.m_UserItemData.InventorySize];

		int iItemIndex = 0;
		for (int iRow = 0; iRow < CInventory.Instance.m_UserItemData.InventorySize; iRow++)
		{	
			GameObject line = NGUITools.AddChild(m_Grid, CLobbyManager.THIS.m_InvenLine);
			m_InvenLines[iRow] = line.GetComponent<CInvenLine>();
			m_InvenLines[iRow].Initialize(this.transform);
			
			for (int iCol = 0;iCol < 4; ++iCol)
			{
				if (iItemIndex < CInventory.Instance.m_UserItemData.Data.Count)
				{
					m_InvenLines[iRow].SetUserItem(iCol, CInventory.Instance.m_UserItemData.Data[iItemIndex]);
				}
				else
				{
					m_InvenLines[iRow].SetUserItem(iCol, null);
				}
				
				iItemIndex++;
			}
		}		
	}
	
	public void Refresh()
	{
		if (this.gameObject.activeSelf == false)
		{
			this.gameObject.SetActive(true);
		}
		
		// The in-use marks are set from the tool slots before the grid is built or filled, so both
		// read current data.
		CInventory.Instance.Refresh(false);
		
		Initialize();
		
		// Caps the count at four, so 6 slot entries give 4 and 2 give 2; a null entry leaves its
		// tool slot as it was.
		int iMaxSlot = (CInventory.Instance.m_ToolSlotData.Data.Count < 4) ? CInventory.Instance.m_ToolSlotData.Data.Count : 4;
		for (int i = 0; i < iMaxSlot; i++)
		{
			if (CInventory.Instance.m_ToolSlotData.Data[i] != null)
			{
				m_ToolSlot[i].m_ToolSlotInfo = CInventory.Instance.m_ToolSlotData.Data[i];
				m_ToolSlot[i].Refresh();
			}
		}
        // With 2 open slots the third and fourth are locked, with 3 only the fourth, and any other
        // count unlocks both; slots 0 and 1 are not touched here.
        switch (CInventory.Instance.m_iOpenSlotCount)
        {
            case 2:
                m_ToolSlot[2].Lock(true);
                m_ToolSlot[3].Lock(true);
                break;
            case 3:
                m_ToolSlot[2].Lock(false);
                m_ToolSlot[3].Lock(true);   
                break;
            default:
                m_ToolSlot[2].Lock(false);
                m_ToolSlot[3].Lock(false);
                break;
        }
        // Every cell is refilled on each refresh, because Initialize returns early after the first
        // build.
        int iItemIndex = 0;	
        for (int iRow = 0; iRow < m_InvenLines.Length; iRow++)
        {	
            for (int iCol = 0;iCol < 4; ++iCol)
            {
                if (iItemIndex < CInventory.Instance.m_UserItemData.Data.Count)
                {
                    m_InvenLines[iRow].SetUserItem(iCol, CInventory.Instance.m_UserItemData.Data[iItemIndex]);
                }
                else
                {
                    m_InvenLines[iRow].SetUserItem(iCol, null);
                }
                
                iItemIndex++;
            }
        }		

	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInventoryPanel.gameObject, false);
	}

	public void OnCostumeButton()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IInventoryPanel.gameObject, false, true);
		
		CLobbyManager.THIS.ICostumeMarketPanel.Refresh();
		
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ICostumeMarketPanel.gameObject, true);
	}

	public void OnItemSelectClick()
	{
		// 아이템 선택
		CUserItem userItem = CInventory.Instance.GetUserItem(CInventory.Instance.SelectedItemIndex);
		
		if (null == userItem)
		{
			return;
		}

		// Unlike a click on an equipped tool, this opens the info panel with both the setting and
		// the upgrade buttons.
		CLobbyManager.THIS.IToolInfoPanel.SelectedItemIndex = CInventory.Instance.SelectedItemIndex;
		CLobbyManager.THIS.IToolInfoPanel.HasSettingButton = true;
		CLobbyManager.THIS.IToolInfoPanel.HasUpgradeButton = true;
		
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IToolInfoPanel.gameObject, true);
	}
}
