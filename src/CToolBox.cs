/*
 * Manages the in-game row of tool slots: loading each slot's count from the inventory, tracking
 * the selected slot and switching tool mode on and off. Slot clicks arrive through
 * OnToolSlotClicked. An empty slot opens the instant market panel. A slot with tools becomes
 * selected, and the game manager is told to enter that tool's mode. SetToolUsed lowers a slot's
 * count after a tool is spent, and UpdateToolBox leaves tool mode once no slot is flagged
 * selected.
 */
using UnityEngine;
using System.Collections.Generic;
using Constants;

public class CToolBox : MonoBehaviour
{
	public CToolSlot[] m_ToolSlots;
	/// <summary>
	/// Local positions of the slots, captured once in Start in the same order as m_ToolSlots.
	/// </summary>
	private Vector3[] m_posToolSlots;

	/// <summary>
	/// Created in Awake and emptied on every LoadToolBoxSetting call.
	/// </summary>
	public Dictionary<int, CToolSlot> m_mapToolSlotInfo;
	public List<int> m_lstStartItems;

	/// <summary>
	/// Index into m_ToolSlots. It starts at -1 (no selection), and each time tool mode is set to
	/// false it becomes 0.
	/// </summary>
	public int SelectedToolIndex = -1;
	
	private bool m_bIsToolMode = false;

	public CBoardManager.eItemId SelectedToolId 
	{
		get
		{
			CBoardManager.eItemId eToolId = CBoardManager.eItemId.eNull;

			// An index outside the slot array yields eNull; otherwise the slot's numeric ToolId is
			// mapped through CBoardManager.GetToolId. Every read also writes a log line.
			if(0 <= SelectedToolIndex && m_ToolSlots.Length > SelectedToolIndex)
			{
				eToolId = CBoardManager.GetToolId(m_ToolSlots[SelectedToolIndex].ToolId);
			}

			Debug.Log("eToolId=" + eToolId);

			return eToolId;
		}
	}

	public bool IsToolMode
	{
		get { return m_bIsToolMode; }
		set
		{
			m_bIsToolMode = value;

			if(m_bIsToolMode == false)
			{
				// 툴모드를 종료할때 선택된툴이 있었으면 선택해제처리.
				if(0 <= SelectedToolIndex && m_ToolSlots.Length > SelectedToolIndex)
				{
					m_ToolSlots[SelectedToolIndex].ToolSelected = false;
				}

				// This reset runs on every false assignment, even when tool mode was already off.
				SelectedToolIndex = 0;
			}
		}
	}
	
	// Use this for initialization
	void Awake()
	{
		m_mapToolSlotInfo = new Dictionary<int, CToolSlot>();
		m_lstStartItems = new List<int>();
	}

	void Start()
	{
		// Sized from m_ToolSlots, so the array must be assigned in the inspector before Start
		// runs.
		m_posToolSlots = new Vector3[m_ToolSlots.Length];

		for(int i = 0; i < m_ToolSlots.Length; i++)
		{
			m_posToolSlots[i] = m_ToolSlots[i].transform.localPosition;
		}
	}

	/// <summary>
	/// Refreshes the inventory first so the counts read below are current. It then opens every slot
	/// and sets its count to the matching booster item's piece value, or to 0 when the inventory
	/// has no such item.
	/// </summary>
	public void LoadToolBoxSetting()
	{
		CInventory.Instance.Refresh(false);
		
		m_mapToolSlotInfo.Clear();
		
		for(int i = 0; i < m_ToolSlots.Length; i++)
		{
			// Marking each slot open makes its Refresh below hide the mask layer.
			m_ToolSlots[i].SlotOpend = true;

			CBoardManager.eItemId eToolId = CBoardManager.GetToolId(m_ToolSlots[i].ToolId);
			CBoosterItem item = CInventory.Instance.GetBoosterItem(eToolId);

			if(item != null)
			{
				m_ToolSlots[i].HasCount = item.piece;
			}
			else
			{
				m_ToolSlots[i].HasCount = 0;
			}

			// 툴 슬롯 이미지 갱신.
			m_ToolSlots[i].Refresh();
		}
	}

	/// <summary>
	/// Lets each slot update itself; while in tool mode, it then leaves tool mode if no slot is
	/// still flagged as selected.
	/// </summary>
	public void UpdateToolBox()
	{
		for(int i = 0; i < m_ToolSlots.Length; i++)
		{
			m_ToolSlots[i].UpdateToolSlot();
		}

		// 툴모드 상태면 선택된 툴의 전부 소진되었는지 체크
		if(IsToolMode)
		{
			bool bHasSelectedTool = false;
			
			for(int i = 0; i < m_ToolSlots.Length; i++)
			{
				if(m_ToolSlots[i].ToolSelected == true)
				{
					bHasSelectedTool = true;
					break;
				}
			}

			if(bHasSelectedTool == false)
			{
				// With the index already 0, the IsToolMode setter below clears the selected flag
				// on slot 0 and keeps the index at 0.
				SelectedToolIndex = 0;
				IsToolMode = false;
			}
		}
	}

	/// <summary>
	/// Fixed mapping: horizontal drill to slot 0, vertical drill to 1, dynamite to 2, bomb to 3;
	/// any other id gives null. These cases expect m_ToolSlots to hold at least four entries in
	/// that order.
	/// </summary>
	private CToolSlot GetToolSlot(CBoardManager.eItemId eToolId)
	{
		switch(eToolId)
		{
		case CBoardManager.eItemId.eToolDrillH :
			return m_ToolSlots[0];
		case CBoardManager.eItemId.eToolDrillV :
			return m_ToolSlots[1];
		case CBoardManager.eItemId.eToolDynamite :
			return m_ToolSlots[2];
		case CBoardManager.eItemId.eToolBomb :
			return m_ToolSlots[3];
		}

		return null;
	}

	/// <summary>
	/// Decrements the mapped slot's count, and the HasCount setter redraws it. Example: a count of
	/// 1 becomes 0, so the label hides and the add button shows. Ids without a slot are ignored.
	/// </summary>
	public void SetToolUsed(CBoardManager.eItemId eToolId)
	{
		CToolSlot toolSlot = GetToolSlot(eToolId);

		if(null != toolSlot)
		{
			toolSlot.HasCount--;
		}
	}

	// ToolSlot에서 호출됨. IsOpend = false 상태일 때는 ToolSlot에서 막는다.
	public void OnToolSlotClicked(int iToolIndex)
	{
		// Indices outside the slot array are ignored.
		if(0 > iToolIndex || m_ToolSlots.Length <= iToolIndex)
		{
			return;
		}

		// 클릭한 툴의 갯수가 0이면 상점 호출하기로함.
		if(0 >= m_ToolSlots[iToolIndex].HasCount)
		{
			// 툴모드 끔(툴선택해제는 각 케이스에서 함)
			IsToolMode = false;
			// A slot with a count of 0 or less is never selected; the click ends tool mode and
			// opens the instant market panel instead.
			CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IInstantMarketPanel.gameObject, true);

			return;
		}

		// Saved before tool mode is switched off, because that setter resets SelectedToolIndex to
		// 0.
		int iPrevToolIndex = SelectedToolIndex;

		// 툴모드가 켜져있으면 끈다.
		if(IsToolMode)
		{
			IsToolMode = false;

			// Clicking the slot that is already selected only turns tool mode off, so a second
			// click acts as a toggle.
			if(iPrevToolIndex == iToolIndex)
			{
				return;
			}
		}

		// Example: with slot 1 selected, clicking slot 2 deselects slot 1 through the setter
		// above, then selects slot 2 and enters tool mode for it.
		SelectedToolIndex = iToolIndex;
		IsToolMode = true;

		m_ToolSlots[iToolIndex].ToolSelected = true;

		// Passes the board-level id of the chosen tool to CGameManager.SetToolMode.
		CGameManager.THIS.SetToolMode(CBoardManager.GetToolId(m_ToolSlots[iToolIndex].ToolId));
	}
}
