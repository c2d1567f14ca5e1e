/*
 * Lists the player's inventory as rows of four item slots and equips the item picked for the
 * selected slot. Initialize builds the rows once, adding one row prefab under the scroll view's
 * grid for each unit of InventorySize, and Refresh refills those same rows from CInventory's user
 * item data. Awake must run before Initialize because it finds the grid. Item selection reuses
 * CInventory's selected slot and item indices, shows the outcome on the shared OK panel, and hides
 * this panel after an equip attempt.
 */
using UnityEngine;
using System.Collections;

public class CToolSelectPanel : MonoBehaviour {
	GameObject m_Grid;
	CInvenLine[] m_InvenLines;
	private bool m_bInitialized = false;

	void Awake() 
	{
	    m_Grid = transform.FindChild("ScrollView").FindChild("Grid").gameObject;
	}
	
	public void Initialize()
	{
		// Rows are created only on the first call; later changes to InventorySize do not add or
		// remove rows.
		if(m_bInitialized)
			return;
		m_bInitialized = true;
		
	    m_InvenLines = new CInvenLine[CInventory.Instance.m_UserItemData.InventorySize];
        
        int idx = 0;
        for (int i = 0; i < CInventory.Instance.m_UserItemData.InventorySize; i++) {      
	        GameObject invenline = NGUITools.AddChild(m_Grid, CLobbyManager.THIS.m_InvenLine);
	        
	        m_InvenLines[i] = invenline.GetComponent<CInvenLine>();
	            
	        m_InvenLines[i].Initialize(transform);
                
            // Items fill the slots in order, four per row, with idx running on across rows. With
            // InventorySize 3 and 10 items, the rows get items 0-3 and 4-7, then items 8 and 9
            // followed by two empty slots. Items beyond InventorySize times four are not shown.
            for (int j = 0; j < 4; j++)
            {
                if (idx < CInventory.Instance.m_UserItemData.Data.Count) {
                    m_InvenLines[i].SetUserItem(j, CInventory.Instance.m_UserItemData.Data[idx]);
                } else {
                    m_InvenLines[i].SetUserItem(j, null);
                }
                idx++;
            }
        }
	}

	// 보유 장비
	public void Refresh()
	{
		// Initialize does nothing after its first call, so Refresh also works as the very first
		// call.
		Initialize();
		int k = 0;
        for (int i = 0; i < m_InvenLines.Length; i++) 
		{
              for (int j = 0; j < 4; j++)
              {
                  // Uses the same order as Initialize; slots beyond the item count are set to null
                  // so stale items disappear.
                  if (k < CInventory.Instance.m_UserItemData.Data.Count) {
                      m_InvenLines[i].SetUserItem(j, CInventory.Instance.m_UserItemData.Data[k]);
                  } else {
                      m_InvenLines[i].SetUserItem(j, null);
                  }
                  k++;
              }
	    }

		
	}
	
	public void OnItemSelectClick() 
	{
	    Debug.Log("CoItemSelectClick : Tick=" + Time.time);
        StartCoroutine(CoItemSelectClick());
	}
	
	IEnumerator CoItemSelectClick() 
	{
        CItemInfo itemInfo = CInventory.Instance.GetItemInfo(CInventory.Instance.SelectedItemIndex);

        // Both placement checks stop before any equip request is made, leaving this panel open
        // after the notice closes.
        if (itemInfo.itemId != (int)CBoardManager.eItemId.eToolGoldFinger && CInventory.Instance.SelectedSlotIndex == 0)
        {
            CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipFailed");
            CLobbyManager.THIS.IOkPanel.Message = Localization.Get("GoldFinger1stSlot");
			CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
            yield break;
        }

        if (itemInfo.itemId == (int)CBoardManager.eItemId.eToolGoldFinger && CInventory.Instance.SelectedSlotIndex != 0)
        {
            CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipFailed");
            CLobbyManager.THIS.IOkPanel.Message = Localization.Get("GoldFinger1stSlot");
            CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
            yield break;
        }

        if (!CInventory.Instance.ReqSelectTool(CInventory.Instance.SelectedSlotIndex, CInventory.Instance.SelectedItemIndex)) {
            CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipFailed");
            CLobbyManager.THIS.IOkPanel.Message = Localization.Get("TryEquipAgain");
			CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
        } else 
		{
			// The success path shows its notice without setting MenuMode or calling
			// RefreshShowPanel, unlike the failure paths.
			CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipSuccess");
			CLobbyManager.THIS.IOkPanel.Message = Localization.Get("ToolEquiped");
			yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
			
			if(null!=CLobbyManager.THIS.m_CInventoryPanel && CLobbyManager.THIS.m_CInventoryPanel.gameObject.activeSelf)
			{
				CLobbyManager.THIS.m_CInventoryPanel.Refresh();
			}
			if(null!=CLobbyManager.THIS.m_COpenLevelPanel && CLobbyManager.THIS.m_COpenLevelPanel.gameObject.activeSelf)
			{
				CLobbyManager.THIS.m_COpenLevelPanel.Refresh();
				CLobbyManager.THIS.m_COpenLevelPanel.DoReady();
			}
        }
		
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true);
    }

    public void OnCancel() 
	{
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true);
	}
}
