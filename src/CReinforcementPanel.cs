/*
 * Drives a reinforcement panel for one item. Awake caches labels, sprites and the build-up button
 * under fixed child paths, and the Item setter copies an item's name, rank, energy and sprite into
 * them. BuildUpOn switches the panel between its filled-slot and empty-slot looks, and every
 * enable resets it to the filled look. The tool-change button asks the lobby manager's shared
 * instance to show the tool select panel.
 */
using UnityEngine;

public class CReinforcementPanel : MonoBehaviour
{
    private UILabel m_lbItemName;
    private UILabel m_lbItemLevel;
    private UILabel m_lbItemPower;
    private UILabel m_lbItemExpertSkill;
    private UILabel m_lbItemGoldCost;
    private UI2DSprite m_spItem;

    private UI2DSprite m_spToolSlot;
    private UI2DSprite m_spToolSlotEmpty;

    private UIButton m_btnBuildUp;
    private UILabel m_lbBecauseNotBuildUpLabel;

    public CItemInfo Item
    {
        get { return m_Item; }
        set
        {
            m_Item = value;
            // Item must not be null, since the setter reads it at once. The name comes from the
            // localization table under a key built from the id: itemId 7 looks up "item7_n".
            m_lbItemName.text = Localization.Get( string.Format( "item{0}_n", m_Item.itemId ) );
            m_lbItemLevel.text = m_Item.itemRank.ToString();
            m_lbItemPower.text = m_Item.itemEnergy.ToString();
            // The expert-skill label always gets the fixed text "...", and this setter never
            // writes the gold cost label.
            m_lbItemExpertSkill.text = "...";
            m_spItem.sprite2D = CAssetBundleManager.GetSprite( m_Item.sprName );
        }
    }

    private CItemInfo m_Item;

    public int SelectedItemIndex
    {
        get { return m_iSelectedItemIndex; }
        // Stored only; nothing in this class reads the index.
        set { m_iSelectedItemIndex = value; }
    }

    private int m_iSelectedItemIndex;

    // Use this for initialization
    void Awake()
    {
        m_lbItemName = transform.FindChild( "ItemTextArea" ).FindChild( "ItemNameLabel" ).GetComponent<UILabel>();
        m_lbItemLevel = transform.FindChild( "ItemTextArea" ).FindChild( "LevelLabel" ).GetComponent<UILabel>();
        m_lbItemPower = transform.FindChild( "ItemTextArea" ).FindChild( "PowerLabel" ).GetComponent<UILabel>();
        m_lbItemExpertSkill = transform.FindChild( "ItemTextArea" ).FindChild( "ExpertSkillLabel" ).GetComponent<UILabel>();
        m_lbItemGoldCost = transform.FindChild( "ItemTextArea" ).FindChild( "GoldCostLabel" ).GetComponent<UILabel>();
        m_spItem = transform.FindChild( "ToolSlot" ).FindChild( "Tool" ).GetComponent<UI2DSprite>();
        m_lbBecauseNotBuildUpLabel = transform.FindChild( "BecauseNotBuildUpLabel" ).GetComponent<UILabel>();
        m_spToolSlot = transform.FindChild( "ToolSlot" ).GetComponent<UI2DSprite>();
        m_spToolSlotEmpty = transform.FindChild( "ToolSlotEmpty" ).GetComponent<UI2DSprite>();
        m_btnBuildUp = transform.FindChild( "BuildUpButton" ).GetComponent<UIButton>();
    }

    void OnEnable()
    {
        // Starts every showing in the filled state, whatever state the panel was left in.
        BuildUpOn( true );
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// Switches between the filled slot state (brown cost, button component enabled) and the empty
    /// slot state (red cost, reason label shown, button component disabled).
    /// </summary>
    public void BuildUpOn( bool bOn )
    {
        if ( bOn )
        {
            m_spToolSlot.gameObject.SetActive( true );
            m_spToolSlotEmpty.gameObject.SetActive( false );
            m_lbBecauseNotBuildUpLabel.gameObject.SetActive( false );
            m_lbItemGoldCost.color = new Color32( 94, 63, 22, 255 );
            // Only the UIButton component is toggled, so the button's GameObject stays visible in
            // both states.
            m_btnBuildUp.enabled = true;
        }
        else
        {
            m_spToolSlot.gameObject.SetActive( false );
            m_spToolSlotEmpty.gameObject.SetActive( true );
            m_lbBecauseNotBuildUpLabel.gameObject.SetActive( true );
            m_lbItemGoldCost.color = new Color32( 215, 55, 55, 255 );
            m_btnBuildUp.enabled = false;
        }
    }

    #region UIEvent

    public void OnCancel()
    {
    }

    public void OnToolChangeButtonClick()
    {
        // Opens the tool select panel through the lobby manager; this panel is not hidden here.
        CLobbyManager.THIS.ReqShowPanel( CLobbyManager.THIS.IToolSelectPanel.gameObject );
    }

    public void OnBuildUpButtonClick()
    {
    }

    public void OnGoldChargeButtonClick()
    {
    }

    public void OnOpenBoxButton1Click()
    {
    }
    public void OnOpenBoxButton2Click()
    {
    }
    public void OnOpenBoxButton3Click()
    {
    }


    #endregion
}
