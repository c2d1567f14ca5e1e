/*
 * Shows the outcome of a gold purchase. PanelOption picks the success or failure title and sets
 * the continue button's localized text. On failure, that button closes this panel and opens the
 * diamond shop instead of only closing.
 */
using UnityEngine;

public class CResultBuyGoldPanel : MonoBehaviour 
{
    private CLobbyManager m_lm;
    private Transform m_SuccessView;
    private Transform m_FailedView;
    private UILabel m_ButtonText;
    /// <summary>
    /// Defaults to false, so a panel never given a value behaves as the failure case.
    /// </summary>
    private bool m_PanelOption = false;
    private void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
        m_SuccessView = transform.FindChild("TitleLabel_Success").transform;
        m_FailedView = transform.FindChild("TitleLabel_Faild").transform;
        m_ButtonText = transform.FindChild("ContinueButton").FindChild("Label").GetComponent<UILabel>();
    }
    
    #region UIEvent

    public void OnContinueButton()
    {
        if(m_PanelOption)
        {
            m_lm.ReqShowPanel(gameObject, false);
        }
        else                    // 실패 창이면 다이아 상점 보여준다 
        {
            // This panel is hidden first, with the extra true flag, before the diamond shop is
            // requested.
            m_lm.ReqShowPanel(gameObject, false, true);
            m_lm.ReqShowPanel(m_lm.IDiamondMarketPanel.gameObject);
        }
    }

    public void OnCancel()
    {
        m_lm.ReqShowPanel(gameObject, false);
    }

    #endregion

    public bool PanelOption
    {
        get
        {
            return m_PanelOption;
        }
        set
        {
            m_PanelOption = value;
            if (value)
            {
                m_ButtonText.text = Localization.Get("OK");
                m_SuccessView.gameObject.SetActive(true);
                m_FailedView.gameObject.SetActive(false);
            }
            else
            {
                m_ButtonText.text = Localization.Get( "DiamondShop" );
                m_SuccessView.gameObject.SetActive(false);
                m_FailedView.gameObject.SetActive(true);
            }
        }
    }
}
