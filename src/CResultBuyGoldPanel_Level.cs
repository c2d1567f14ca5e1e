/*
 * Result panel for a gold purchase. PanelOption records whether the purchase succeeded, switches
 * the visible title and relabels the continue button. After a failure, continue sends the player
 * on to the diamond market instead of just closing.
 */
using UnityEngine;


public class CResultBuyGoldPanel_Level : MonoBehaviour
{
    CGameManager m_gm;


    Transform m_SuccessView;
    Transform m_FailedView;

    UILabel m_ButtonText;

	/// <summary>
	/// OnContinueButton reads this flag to choose its action. It is false until PanelOption is set.
	/// </summary>
	bool 	m_PanelOption;

    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
        
        m_SuccessView = transform.FindChild("TitleLabel_Success").transform;
        m_FailedView = transform.FindChild("TitleLabel_Faild").transform;
        m_ButtonText = transform.FindChild("ContinueButton").FindChild("Label").GetComponent<UILabel>();
    }

    public void OnContinueButton()
    {
        // After a success, continue only closes the panel. After a failure it hides this panel and
        // opens the diamond market.
        if (m_PanelOption) {
			m_gm.ReqShowPanel(gameObject, false, false);
		}else{
			m_gm.ReqShowPanel(gameObject, false, true);
			m_gm.ReqShowPanel(m_gm.IDiamondMarketPanel.gameObject, true, false);
		}
    }

    public void OnCancel()
    {
        m_gm.ReqShowPanel(gameObject, false, false);
    }

    public bool PanelOption
    {
		get{return m_PanelOption;}
        set 
		{
			m_PanelOption = value;
			if (value) {
				m_ButtonText.text = Localization.Get("OK");
				m_SuccessView.gameObject.SetActive(true);
				m_FailedView.gameObject.SetActive(false);
			} else {
				// The button text becomes the localized "DiamondShop" to match the redirect in
				// OnContinueButton.
				m_ButtonText.text = Localization.Get("DiamondShop");
				m_SuccessView.gameObject.SetActive(false);
				m_FailedView.gameObject.SetActive(true);
			}
		}
    }
}
