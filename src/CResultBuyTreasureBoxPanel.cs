/*
 * Shows the outcome of buying a treasure box and, on success, plays the box opening before handing
 * over to the tool info panel. BoxType picks the box icon and which opening panel is used. SetItem
 * carries the received item. PanelOption picks the title and whether the continue button runs the
 * opening sequence.
 */
using UnityEngine;
using System.Collections;

public class CResultBuyTreasureBoxPanel : MonoBehaviour
{
    private Transform m_SuccessView;
    private Transform m_FailedView;
    private UI2DSprite m_TreasureBoxSprite;
    private int m_iBoxType = 11;

    public CUserItem SetItem;
    private bool m_bPanelOption;

    public int BoxType
    {
        get { return m_iBoxType; }
        set
        {
            m_iBoxType = value;
            // Only 11 and 12 change the sprite; any other value is stored but keeps the current
            // icon.
            if ( m_iBoxType == 11 )
            {
                m_TreasureBoxSprite.sprite2D = CAssetBundleManager.GetSprite( "Icon_TreasureBox" );
            }
            else if ( m_iBoxType == 12 )
            {
                m_TreasureBoxSprite.sprite2D = CAssetBundleManager.GetSprite( "Old treasurebox" );
            }
        }
    }

    void Awake()
    {
        m_SuccessView = transform.FindChild( "TitleLabel_Success" ).transform;
        m_FailedView = transform.FindChild( "TitleLabel_Faild" ).transform;
        m_TreasureBoxSprite = transform.FindChild( "TreasureBoxSprite" ).GetComponent<UI2DSprite>();
    }

    private IEnumerator CoContinueButton()
    {
        if ( m_bPanelOption )
        {
            COpenTreasurePanel TreasurePanel;

            // Type 12 uses the old-treasure opening panel, and every other type uses the regular
            // one.
            if ( m_iBoxType == 12 )
            {
                TreasurePanel = CLobbyManager.THIS.IOpenOldTreasurePanel;
            }
            else
            {
                TreasurePanel = CLobbyManager.THIS.IOpenTreasurePanel;
            }

            TreasurePanel.SetItem = SetItem;
            CLobbyManager.THIS.ReqShowPanel( TreasurePanel.gameObject, true, true );

            // Fixed waits: 0.75 seconds after the opening panel is shown, its continue is
            // triggered, and 3.5 seconds later it is hidden.
            yield return new WaitForSeconds( 0.75f );
            TreasurePanel.OnContinueButton();
            yield return new WaitForSeconds( 3.5f );

            CLobbyManager.THIS.ReqShowPanel( TreasurePanel.gameObject, false, true );
            CLobbyManager.THIS.IToolInfoPanel.SelectedItemIndex = SetItem.itemIndex;
            CLobbyManager.THIS.ReqShowPanel( CLobbyManager.THIS.IToolInfoPanel.gameObject );
        }

        // This panel hides itself only at the end, in both outcomes. The coroutine runs on this
        // object, and Unity stops the coroutines of a deactivated object.
        CLobbyManager.THIS.ReqShowPanel( gameObject, false, true );
    }

    #region UIEvent

    public void OnContinueButton()
    {
        StartCoroutine( CoContinueButton() );
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel( gameObject, false );
    }

    #endregion

    public UI2DSprite TreasureBoxSprite
    {
        // Replaces the sprite reference that BoxType writes to.
        set { m_TreasureBoxSprite = value; }
    }

    public bool PanelOption
    {
        set
        {
            m_bPanelOption = value;
            if ( m_bPanelOption )
            {
                m_SuccessView.gameObject.SetActive( true );
                m_FailedView.gameObject.SetActive( false );
            }
            else
            {
                m_SuccessView.gameObject.SetActive( false );
                m_FailedView.gameObject.SetActive( true );
            }
        }
    }
}
