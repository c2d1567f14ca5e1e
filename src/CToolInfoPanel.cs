/*
 * Shows one inventory item's name, rank, energy, skill text and icon, and offers buttons to equip
 * or upgrade it. Setting SelectedItemIndex looks the item up in CInventory and passes it to
 * SelectedItemInfo, whose setter fills every label and decides whether the upgrade button is
 * wanted. Awake must run first, because all label and button references are found there by child
 * name. The equip and upgrade handlers pass the current index on to the slot select or upgrade
 * panel and then hide this one.
 */
using UnityEngine;

public class CToolInfoPanel : MonoBehaviour {
    UILabel m_lbItemName;
    UILabel m_lbItemName2;
    UILabel m_lbItemRank;
    UILabel m_lbItemRank2;
    UILabel m_lbItemPower;
    UILabel m_lbItemExpertSkill;
    UI2DSprite m_ItemIcon;
    UI2DSprite m_spItemRankBG;
    Transform m_ToolSlot;
	
	//---------SelectedItem------------
	CItemInfo m_SelectedItemInfo;
	public CItemInfo SelectedItemInfo
	{
		get { return m_SelectedItemInfo; }
		set 
		{ 
			m_SelectedItemInfo = value;
			CLobbyManager.THIS.SetItemGradeBG(m_spItemRankBG, m_lbItemRank2,  m_SelectedItemInfo.itemRank );
			// Text is looked up by item id and rank: item id 7 at rank 2 uses the key "item7_n"
			// for both name labels and "item7_2_i" for the skill text.
			m_lbItemName.text = Localization.Get(string.Format("item{0}_n", m_SelectedItemInfo.itemId));
			m_lbItemName2.text = Localization.Get(string.Format("item{0}_n", m_SelectedItemInfo.itemId));
			m_lbItemRank.text = "Lv" + m_SelectedItemInfo.itemRank.ToString();
			m_lbItemRank2.text = m_SelectedItemInfo.itemRank.ToString();
			m_lbItemPower.text = "ENERGY : " + m_SelectedItemInfo.itemEnergy.ToString();
			m_lbItemExpertSkill.text = Localization.Get(string.Format("item{0}_{1}_i", m_SelectedItemInfo.itemId, m_SelectedItemInfo.itemRank));
			m_ItemIcon.sprite2D = CAssetBundleManager.GetSprite(m_SelectedItemInfo.iconName);
			
			if(CInventory.Instance.IsFullUpgraded(m_SelectedItemInfo.itemId, m_SelectedItemInfo.itemRank))
			{
				HasUpgradeButton = false;
			}
			else
			{
				HasUpgradeButton = true;
			}
		}
	}

	int m_iSelectedItemIndex;
	/// <summary>
	/// 인벤토리의 인덱스
	/// </summary>
	public int SelectedItemIndex
	{
		get { return m_iSelectedItemIndex; }
		set 
		{ 
			m_iSelectedItemIndex = value; 
			Debug.Log("CToolInfoPanel : m_iSelectedItemIndex=" + m_iSelectedItemIndex);
	        CUserItem useritem = CInventory.Instance.GetUserItem(m_iSelectedItemIndex);	        
	        CItemInfo iteminfo = CInventory.Instance.GetItemInfo(m_iSelectedItemIndex);
			// When the lookup returns null, the previously shown item stays on screen.
			if(null!=iteminfo)
			{
				SelectedItemInfo = iteminfo;
			}
	        // This setter only ever turns the equip button off, and doing so also runs
	        // UpdateButtons.
	        if (useritem != null && useritem.inUse == 1)
	        {
	            // 재장착 못하게			
	            HasSettingButton = false;
	        }
	    }
	}
	
	Transform m_CloseButton;
	Transform m_SettingButton;
	Transform m_UpgradeButton;
	
	/// <summary>
	/// 장착모드가 아닐 경우에는 이 버튼이 없음
	/// </summary>
	bool m_bHasSettingButton = true;
	public bool HasSettingButton
	{
		set
		{
			m_bHasSettingButton = value;
			UpdateButtons();
		}
	}
	
	/// <summary>
	///	레벨업이 불가능할 경우에는 이 버튼이 없음
	/// </summary>
	bool m_bHasUpgradeButton = true;
	public bool HasUpgradeButton
	{
		set
		{
			// Unlike HasSettingButton, this setter only stores the flag; the upgrade button's
			// visibility and position change on the next UpdateButtons call.
			m_bHasUpgradeButton = value;
		}
	}
	
	/// <summary>
	/// 버튼의 위치를 재정렬시킴
	/// </summary>
	public void UpdateButtons()
	{
		m_SettingButton.gameObject.SetActive(m_bHasSettingButton);
		m_UpgradeButton.gameObject.SetActive(m_bHasUpgradeButton);
		// When both buttons are shown they sit side by side at x -108 and 111; a single button is
		// centred at x 0, and all use y -185. A hidden button keeps its old position.
		if(m_bHasUpgradeButton)
		{
			// 둘다 있을 경우
			if(m_bHasSettingButton)
			{
				m_SettingButton.transform.localPosition = new Vector3(-108,-185,1);
				m_UpgradeButton.transform.localPosition = new Vector3(111,-185,1);
			}
			else // 업그레이드 버튼만 있을 경우
			{
				m_UpgradeButton.transform.localPosition = new Vector3(0,-185,1);
			}
		}
		else if(m_bHasSettingButton)
		{
			// 설정버튼만 있을 경우
			m_SettingButton.transform.localPosition = new Vector3(0,-185,1);
		}
	}
	
    void Awake()
    {
        m_ToolSlot = transform.FindChild("ToolSlot");

        m_lbItemName = transform.FindChild("ItemName").GetComponent<UILabel>();
        m_lbItemRank = transform.FindChild("ItemRank").GetComponent<UILabel>();
        m_lbItemName2 = transform.FindChild("ToolSlot").FindChild("ItemName").GetComponent<UILabel>();
        m_lbItemRank2 = transform.FindChild("ToolSlot").FindChild("ItemRank").GetComponent<UILabel>();
		m_spItemRankBG = transform.FindChild("ToolSlot").FindChild("RankBG").GetComponent<UI2DSprite>();
		
        m_ItemIcon = transform.FindChild("ToolSlot").FindChild("ItemIcon").GetComponent<UI2DSprite>();
        m_lbItemPower = transform.FindChild("PowerLabel").GetComponent<UILabel>();
        m_lbItemExpertSkill = transform.FindChild("ExpertSkill").GetComponent<UILabel>();
		
		m_CloseButton = transform.FindChild("CloseButton");
		m_SettingButton = transform.FindChild("SettingButton");
		m_UpgradeButton = transform.FindChild("UpgradeButton");
    }

    public void Refresh()
    {
        // NOP
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true);
    }
	
	public void OnUpgradeButtonClick()
	{
		// The index is assigned before the info, and the upgrade panel is opened before this one
		// is hidden.
		CLobbyManager.THIS.IUpgradePanel.SelectedItemIndex = SelectedItemIndex;
		CLobbyManager.THIS.IUpgradePanel.SelectedItemInfo = SelectedItemInfo;
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IUpgradePanel.gameObject, true, false);
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true);
	}
	
	public void OnSettingButtonClick()
	{
		// The slot select panel's equip coroutine reads this shared index, so it is stored before
		// that panel is refreshed and shown.
		CInventory.Instance.SelectedItemIndex = SelectedItemIndex;
		CLobbyManager.THIS.ISlotSelectPanel.Refresh();
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ISlotSelectPanel.gameObject, true, true);
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true);
	}
	
	public void SelectedNotItem( string spriteName, string price)
	{

		// Turns the panel into a price view for something that is not an inventory item: the slot
		// moves up, the item labels are hidden, and the skill label shows the price. The
		// SelectedItemInfo setter only changes text, not whether these labels are active.
		m_ToolSlot.localPosition = new Vector3(0,40,0);
        m_ItemIcon.sprite2D = CAssetBundleManager.GetSprite(spriteName);
        m_lbItemName2.gameObject.SetActive(false);
        m_lbItemRank2.gameObject.SetActive(false);
        m_spItemRankBG.gameObject.SetActive(false);
        m_lbItemName.gameObject.SetActive(false);
        m_lbItemRank.gameObject.SetActive(false);
        m_lbItemPower.gameObject.SetActive(false);
		
		m_lbItemExpertSkill.text = price;
		
	}
}
