/*
 * Result panel for a diamond purchase. It shows either the success or the failure title together
 * with the purchased count. Callers set PanelOption and DiamondCount before showing it, and both
 * buttons only hide it.
 */
using UnityEngine;


public class CResultBuyDiamondPanel_Level : MonoBehaviour
{
    CGameManager m_gm;

    Transform m_SuccessView;
    Transform m_FailedView;
    Transform m_DiaLabel;



    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();

        // The title children are found by their exact hierarchy names, "TitleLabel_Faild"
        // included.
        m_SuccessView = transform.FindChild("TitleLabel_Success").transform;
        m_FailedView = transform.FindChild("TitleLabel_Faild").transform;
        m_DiaLabel = transform.FindChild("DiaLabel");
    }

    public void OnContinueButton()
    {
        m_gm.ReqShowPanel(gameObject, false, false);
    }

    public void OnCancel()
    {
        m_gm.ReqShowPanel(gameObject, false, false);
    }

    /// <summary>
    /// This is write-only. True shows the success title and false the failure one, so exactly one
    /// of the two is visible.
    /// </summary>
    public bool PanelOption 
	{
		set
		{
			if (value) {
				m_SuccessView.gameObject.SetActive(true);
				m_FailedView.gameObject.SetActive(false);
			} else {
				m_SuccessView.gameObject.SetActive(false);
				m_FailedView.gameObject.SetActive(true);
			}
		} 
	}

    public int DiamondCount
    {
        // The UILabel is looked up on every set instead of being cached.
        set { m_DiaLabel.GetComponent<UILabel>().text = value.ToString(); }
    }
}
