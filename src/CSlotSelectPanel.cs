/*
 * Fills up to four tool slots from the inventory's slot data and, when a slot is clicked, tries to
 * equip the item chosen earlier. The equip coroutine reads CInventory.Instance.SelectedItemIndex
 * and SelectedSlotIndex, so both must be set before OnInventoryToolSlotClick runs; the tool info
 * panel sets the item index and refreshes this panel before showing it. Each outcome is shown on
 * the lobby manager's shared OK panel, and the coroutine waits for that panel to close before
 * going on.
 */
using UnityEngine;
using System.Collections;

public class CSlotSelectPanel : MonoBehaviour {

	public CInventoryToolSlot[] m_ToolSlot;
	GameObject m_Grid;

	void Awake() 
	{
	}

    public void Refresh() 
	{
        CInventory.Instance.Refresh(false);
        // Caps the count at four, the number of slot views filled here: with 6 entries only
        // indices 0 to 3 are used, and with 2 only 0 and 1. m_ToolSlot must hold at least that
        // many elements.
        int iTotalSize = (CInventory.Instance.m_ToolSlotData.Data.Count < 4) ? CInventory.Instance.m_ToolSlotData.Data.Count : 4;
        for (int i = 0; i < iTotalSize; i++)	{
            // A null entry is skipped, so that slot view keeps whatever it showed before.
            if(CInventory.Instance.m_ToolSlotData.Data[i] != null)
            {
                m_ToolSlot[i].m_ToolSlotInfo = CInventory.Instance.m_ToolSlotData.Data[i];
                m_ToolSlot[i].m_Owner = this.gameObject.transform;
                m_ToolSlot[i].SelectSlotMode = 1;
                m_ToolSlot[i].Refresh();
            }
        }
    }

	public void OnCancel() 
	{
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true);
	}

	public void OnInventoryToolSlotClick() 
	{
		StartCoroutine(CoInventoryToolSlotClick());		
	}

	IEnumerator CoInventoryToolSlotClick() 
	{
        CItemInfo itemInfo = CInventory.Instance.GetItemInfo(CInventory.Instance.SelectedItemIndex);
        // Slot 0 accepts only the gold finger tool. This check and the next enforce that rule from
        // both sides, and both stop without hiding this panel.
        if (itemInfo.itemId != (int)CBoardManager.eItemId.eToolGoldFinger && CInventory.Instance.SelectedSlotIndex == 0)
        {
            CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipFailed");
            CLobbyManager.THIS.IOkPanel.Message = Localization.Get("FirstSlotGoldFinger");
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            yield break;
        }

        if (itemInfo.itemId == (int)CBoardManager.eItemId.eToolGoldFinger && CInventory.Instance.SelectedSlotIndex != 0)
        {
            CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipFailed");
            CLobbyManager.THIS.IOkPanel.Message = Localization.Get("FirstSlotGoldFinger");
            CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
            yield break;
        }

        // The equip request is made only when both placement checks pass; whether it succeeds or
        // fails, the panel is hidden afterwards.
        if (!CInventory.Instance.ReqSelectTool(CInventory.Instance.SelectedSlotIndex, CInventory.Instance.SelectedItemIndex)) {
            CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipFailed");
            CLobbyManager.THIS.IOkPanel.Message = Localization.Get("TryEquipAgain");
			CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
        } else {
			CLobbyManager.THIS.IOkPanel.Title = Localization.Get("EquipSuccess");
			CLobbyManager.THIS.IOkPanel.Message = Localization.Get("TheToolisEquiped");
			CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
			
			// Inventory and level panels that are open are refreshed so they show the newly
			// equipped tool; hidden ones are left alone.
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
}
