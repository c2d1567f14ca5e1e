using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;
using JsonOrg;

/// <summary>
/// The player's bag, tool slots and boosters, the item table "gpt_item", the boosters chosen for
/// the next level, and the changes not yet sent to the server.
/// </summary>
public class CInventory
{
	static CInventory m_Instance = null;
	public static CInventory Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CInventory();
			}
			return m_Instance;
		}
	}

	public CUserItemData m_UserItemData = new CUserItemData();
	public CToolSlotData m_ToolSlotData = new CToolSlotData();
	public int m_iOpenSlotCount = 0;

	// key: itemId * 100 + itemRank
	public Dictionary<int, CItemInfo> m_mapItemInfo = new Dictionary<int, CItemInfo>();

	public int SelectedItemIndex = -1;
	public int SelectedSlotIndex = -1;

	public bool HasBonusTime;
	public bool HasBonusMoves;
	public bool HasBonusScore;
	public bool HasBonusMana;
	public bool HasBonusRandomItem;

	// Not yet sent: changed bag items and slots (DoUpdate "ItemData"/"ToolSlot"), used boosters by name.
	public List<CUserItem> m_UpdateUserItemData = new List<CUserItem>();
	public List<CToolSlotInfo> m_UpdateToolSlotData = new List<CToolSlotInfo>();
	Dictionary<string, int> m_mapUsedBooster = new Dictionary<string, int>();

	public void LoadItemData()
	{
		TextAsset asset = CAssetBundleManager.GetTextAsset("gpt_item");
		if(null == asset)
		{
			return;
		}

		m_mapItemInfo.Clear();
		foreach(CItemInfo info in JsonConvert.DeserializeObject<List<CItemInfo>>(asset.text))
		{
			m_mapItemInfo[info.itemId * 100 + info.itemRank] = info;
		}
	}

	/// <summary>
	/// Marks as in use exactly the bag items that sit in a tool slot.
	/// </summary>
	public void Refresh(bool bForce)
	{
		foreach(CUserItem item in m_UserItemData.Data)
		{
			item.inUse = (-1 != m_ToolSlotData.Data.FindIndex(x => x.itemIndex == item.itemIndex)) ? 1 : 0;
		}
	}

	public CUserItem GetUserItem(int iItemIndex)
	{
		return m_UserItemData.Data.Find(x => x.itemIndex == iItemIndex);
	}

	public CItemInfo GetItemInfo(int iItemIndex)
	{
		CUserItem item = GetUserItem(iItemIndex);
		if(null == item)
		{
			return null;
		}
		return GetItemInfo(item.itemId, item.itemRank);
	}

	public CItemInfo GetItemInfo(int iItemId, int iItemRank)
	{
		CItemInfo info;
		m_mapItemInfo.TryGetValue(iItemId * 100 + iItemRank, out info);
		return info;
	}

	public bool IsFullUpgraded(int iItemId, int iItemRank)
	{
		return null == GetItemInfo(iItemId, iItemRank + 1);
	}

	/// <summary>
	/// Equips a bag item into an open slot (taking it out of any other slot) and sends the change
	/// through "DoUpdate".
	/// </summary>
	public bool ReqSelectTool(int iSlotIndex, int iItemIndex)
	{
		CToolSlotInfo slot = m_ToolSlotData.Data.Find(x => x.slotIndex == iSlotIndex);
		CUserItem item = GetUserItem(iItemIndex);
		if(null == slot || 0 == slot.slotOpend || null == item)
		{
			return false;
		}

		CToolSlotInfo prevSlot = m_ToolSlotData.Data.Find(x => x.itemIndex == iItemIndex);
		if(null != prevSlot)
		{
			SetSlotItem(prevSlot, null);
		}

		CUserItem prevItem = GetUserItem(slot.itemIndex);
		if(null != prevItem)
		{
			prevItem.inUse = 0;
			AddUpdate(prevItem);
		}

		item.inUse = 1;
		AddUpdate(item);
		SetSlotItem(slot, item);

		CServerManager.Instance.StartCoroutine(CServerManager.Instance.CoDoUpdate());
		return true;
	}

	void SetSlotItem(CToolSlotInfo slot, CUserItem item)
	{
		slot.itemIndex = (null != item) ? item.itemIndex : -1;
		slot.itemId = (null != item) ? item.itemId : 0;
		slot.itemRank = (null != item) ? item.itemRank : 0;
		slot.inUse = (null != item) ? 1 : 0;

		if(!m_UpdateToolSlotData.Contains(slot))
		{
			m_UpdateToolSlotData.Add(slot);
		}
	}

	void AddUpdate(CUserItem item)
	{
		if(!m_UpdateUserItemData.Contains(item))
		{
			m_UpdateUserItemData.Add(item);
		}
	}

	/// <summary>
	/// The rank of the tool with this id in a slot, 0 if none is equipped.
	/// </summary>
	public int GetTool_Rank(int iItemId)
	{
		CToolSlotInfo slot = m_ToolSlotData.Data.Find(x => x.itemId == iItemId && 0 != x.slotOpend);
		return (null != slot) ? slot.itemRank : 0;
	}

	public CBoosterItem GetBoosterItem(CBoardManager.eItemId eItemId)
	{
		CBoosterItem item;
		m_UserItemData.mapBoosterData.TryGetValue(eItemId, out item);
		return item;
	}

	public string BoosterTxt(CBoardManager.eItemId eItemId)
	{
		return Localization.Get(string.Format("item{0}_i", (int)eItemId));
	}

	public void ClearBoosterInfo()
	{
		HasBonusTime = false;
		HasBonusMoves = false;
		HasBonusScore = false;
		HasBonusMana = false;
		HasBonusRandomItem = false;
	}

	/// <summary>
	/// Spends one of a booster or level tool; the use goes to the server with the next call.
	/// </summary>
	public void UseBoosterItem(CBoardManager.eItemId eItemId)
	{
		CBoosterItem item = GetBoosterItem(eItemId);
		if(null == item || 0 >= item.piece)
		{
			return;
		}

		item.piece--;

		int iUsed;
		m_mapUsedBooster.TryGetValue(item.itemName, out iUsed);
		m_mapUsedBooster[item.itemName] = iUsed + 1;
	}

	/// <summary>
	/// Spends the boosters chosen for the level about to start.
	/// </summary>
	public void UseInstantItemSet()
	{
		if(HasBonusTime)
			UseBoosterItem(CBoardManager.eItemId.eBoosterTime);
		if(HasBonusMoves)
			UseBoosterItem(CBoardManager.eItemId.eBoosterMove);
		if(HasBonusScore)
			UseBoosterItem(CBoardManager.eItemId.eBoosterScore);
		if(HasBonusMana)
			UseBoosterItem(CBoardManager.eItemId.eBoosterMana);
		if(HasBonusRandomItem)
			UseBoosterItem(CBoardManager.eItemId.eBoosterRandom);
	}

	public void AppendServerUpdateData(ref JsonObject jo)
	{
		if(0 < m_UpdateUserItemData.Count)
		{
			jo.Put("ItemData", JsonConvert.SerializeObject(m_UpdateUserItemData));
		}
		if(0 < m_UpdateToolSlotData.Count)
		{
			jo.Put("ToolSlot", JsonConvert.SerializeObject(m_UpdateToolSlotData));
		}
	}

	public void AppendServerBooster(ref JsonObject jo)
	{
		if(0 < m_mapUsedBooster.Count)
		{
			jo.Put("UseBooster", JsonConvert.SerializeObject(m_mapUsedBooster));
		}
	}

	public void ClearServerUpdateData()
	{
		m_UpdateUserItemData.Clear();
		m_UpdateToolSlotData.Clear();
		m_mapUsedBooster.Clear();
	}
}
