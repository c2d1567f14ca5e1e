/*
 * Shows one inventory item's details in a modal: its name twice, rank, energy, a rank-specific
 * skill text, icon and grade background. Setting SelectedItemIndex looks up the item in the
 * inventory. When the item is found, it assigns SelectedItemInfo, whose setter fills every widget.
 * An unknown index leaves the panel showing the previous item.
 */
using UnityEngine;

public class CToolInfoPanelModal : MonoBehaviour {
    private CGameManager m_gm;

    private UILabel m_lbItemName;
    private UILabel m_lbItemName2;
    private UILabel m_lbItemRank;
    private UILabel m_lbItemRank2;
    private UILabel m_lbItemPower;
    private UILabel m_lbItemExpertSkill;
    private UI2DSprite m_ItemIcon;
    private UI2DSprite m_ItemRankBG;
    private Transform m_ToolSlot;


    private CItemInfo m_SelectedItemInfo;

    public CItemInfo SelectedItemInfo
    {
        get
        {
            return m_SelectedItemInfo;
        }
        set
        {
            // Callers must pass a non-null item; SelectedItemIndex only assigns items the
            // inventory found.
            m_SelectedItemInfo = value;
            
            // Localization keys are built from the item id. For example, id 12 gives item12_n for
            // the name and, at rank 3, item12_3_i for the skill text.
            m_lbItemName.text = Localization.Get(string.Format("item{0}_n", m_SelectedItemInfo.itemId));
            m_lbItemName2.text = Localization.Get(string.Format("item{0}_n", m_SelectedItemInfo.itemId));
            // The header shows the rank with a Lv prefix, while the slot label gets the bare
            // number and its background from SetItemGradeBG.
            m_lbItemRank.text = "Lv" + m_SelectedItemInfo.itemRank.ToString();
            m_lbItemRank2.text = m_SelectedItemInfo.itemRank.ToString();
            m_lbItemPower.text = Localization.Get("ENERGY") + m_SelectedItemInfo.itemEnergy.ToString();
            m_lbItemExpertSkill.text = Localization.Get(string.Format("item{0}_{1}_i", m_SelectedItemInfo.itemId, m_SelectedItemInfo.itemRank));
            m_ItemIcon.sprite2D = CAssetBundleManager.GetSprite(m_SelectedItemInfo.iconName);
            m_gm.SetItemGradeBG(m_ItemRankBG, m_lbItemRank2, m_SelectedItemInfo.itemRank);
        }
    }

    private int m_iSelectedItemIndex;

    public int SelectedItemIndex
    {
        get
        {
            return m_iSelectedItemIndex;
        }
        set
        {
            m_iSelectedItemIndex = value;
            Debug.Log("CToolInfoPanel : m_iSelectedItemIndex=" + m_iSelectedItemIndex);

            CItemInfo itemInfo = CInventory.Instance.GetItemInfo(m_iSelectedItemIndex);

            if (itemInfo != null)
            {
                SelectedItemInfo = itemInfo;
            }
        }
    }
    
    /// <summary>
    /// Awake finds every child widget that the setters write to, so no selection may be set before
    /// Awake runs.
    /// </summary>
    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
        
        m_ToolSlot = this.transform.FindChild("ToolSlot");
        
        m_lbItemName = this.transform.FindChild("ItemName").GetComponent<UILabel>();
        m_lbItemRank = this.transform.FindChild("ItemRank").GetComponent<UILabel>();
        m_lbItemName2 = this.transform.FindChild("ToolSlot").FindChild("ItemName").GetComponent<UILabel>();
        m_lbItemRank2 = this.transform.FindChild("ToolSlot").FindChild("ItemRank").GetComponent<UILabel>();
        m_ItemRankBG = this.transform.FindChild("ToolSlot").FindChild("RankBG").GetComponent<UI2DSprite>();
        m_ItemIcon = this.transform.FindChild("ToolSlot").FindChild("ItemIcon").GetComponent<UI2DSprite>();
        m_lbItemPower = this.transform.FindChild("PowerLabel").GetComponent<UILabel>();
        m_lbItemExpertSkill = this.transform.FindChild("ExpertSkill").GetComponent<UILabel>();
    }
    
    public bool OnShow;

    public void OnCancel()
    {
        OnShow = false;
    }
}
