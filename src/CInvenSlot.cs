/*
 * Shows one inventory item as an icon, a localized name, a rank with its grade background and an
 * in-use mark, or hides all of them when no item info matches. The UserItem setter stores the item
 * and sets the grade background; Refresh draws the rest. A click stores the item's index as the
 * inventory selection and sends OnItemSelectClick to the owner transform.
 */
using UnityEngine;

public class CInvenSlot : MonoBehaviour {

	[HideInInspector]
	public Transform m_Owner = null;
	
	private CUserItem m_UserItem;
	
	private UI2DSprite 	m_ItemIcon;
	private UILabel 	m_ItemName;
	private UILabel 	m_ItemRank;
	private UI2DSprite 	m_RankBG;
	private UI2DSprite 	m_New;
	private UISprite 	m_InUse;
	
	private bool		m_bIsDirty = true;
	
	public CUserItem UserItem
	{
		set
		{
			// A null item returns before the grade background is set, so the background keeps the
			// previous item's look until Refresh hides the rank widgets.
			if (value == null)
			{
				m_UserItem = null;
				return;
			}

			if (value != null && m_UserItem != value)
			{
				m_bIsDirty = true;
			}
			
			m_UserItem = value;

			CLobbyManager.THIS.SetItemGradeBG(m_RankBG, m_ItemRank, m_UserItem.itemRank);
		}
	}

	void Awake()
	{
		m_ItemIcon 	= transform.FindChild("ItemIcon").GetComponent<UI2DSprite>();
		m_ItemName	= transform.FindChild("ItemName").GetComponent<UILabel>();
		m_ItemRank	= transform.FindChild("ItemRank").GetComponent<UILabel>();
		m_RankBG 	= transform.FindChild("ItemRank").FindChild("RankBG").GetComponent<UI2DSprite>();
		m_InUse 	= transform.FindChild("InUse").GetComponent<UISprite>();
		m_New 		= transform.FindChild("New").GetComponent<UI2DSprite>();
	}
	
	public void Refresh()
	{
		bool isActive = false;
		
		if (m_UserItem != null)
		{
			// Item info is keyed by id times 100 plus rank, so id 12 at rank 3 gives 1203; keys
			// stay distinct while ranks stay under 100.
			int key = m_UserItem.itemId * 100 + m_UserItem.itemRank;
			
			CItemInfo iteminfo = null;
			// An id of 0 or below, or a missing key, falls through to the hiding branch below.
			if (0 < m_UserItem.itemId && CInventory.Instance.m_mapItemInfo.TryGetValue(key, out iteminfo) && null != iteminfo)
			{
				m_ItemIcon.gameObject.SetActive(true);
				m_ItemName.gameObject.SetActive(true);
				m_ItemRank.gameObject.SetActive(true);
				m_InUse.gameObject.SetActive(true);
					
				m_ItemIcon.sprite2D = CAssetBundleManager.GetSprite (iteminfo.iconName);
				
				m_ItemName.text = Localization.Get(string.Format("item{0}_n", iteminfo.itemId));
				
				m_ItemRank.text	  = iteminfo.itemRank.ToString();
				
				if (m_UserItem.inUse == 1)
				{
					m_InUse.enabled = true;
				}
				else
				{
					m_InUse.enabled = false;
				}

				m_New.gameObject.SetActive(false);
				
				isActive = true;
			}	
		}
		
		if (!isActive)
		{
			m_ItemIcon.gameObject.SetActive(false);
			m_ItemName.gameObject.SetActive(false);
			m_ItemRank.gameObject.SetActive(false);
			m_InUse.gameObject.SetActive(false);
			m_New.gameObject.SetActive(false);
		}
	}
	
	public void OnInvenSlotClick()
	{
		if (m_UserItem == null)
			return;
		
		if (null == m_Owner)
			return;
		
		Debug.Log("CInvenSlot : OnClick : m_Owner=" + m_Owner.name);
		
		// 인벤토리 아이템 선택
		CInventory.Instance.SelectedItemIndex = m_UserItem.itemIndex;
		// The owner is the inventory panel's transform, passed in by CInvenLine, and its
		// OnItemSelectClick reads the index stored just above, so the store must come first.
		m_Owner.SendMessage("OnItemSelectClick", SendMessageOptions.DontRequireReceiver);
	}
}
