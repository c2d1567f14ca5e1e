/*
 * Shows the outcome of a diamond purchase. PanelOption chooses the success or failure title, and
 * DiamondCount writes the amount into the label under "DiaLabel". Nothing is stored; each setter
 * acts on the views right away. Both buttons hide the panel through the lobby manager that Awake
 * finds by name.
 */
using UnityEngine;

public class CResultBuyDiamondPanel : MonoBehaviour 
{

    private CLobbyManager m_lm;
    private Transform m_SuccessView;
    private Transform m_FailedView;
    private Transform m_DiaLabel;
    private void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
        m_SuccessView = transform.FindChild("TitleLabel_Success").transform;
        m_FailedView = transform.FindChild("TitleLabel_Faild").transform;
        m_DiaLabel = transform.FindChild("DiaLabel");
    }

    #region UIEvent

    public void OnContinueButton()
    {
        m_lm.ReqShowPanel(gameObject, false);
    }

    public void OnCancel()
    {
        m_lm.ReqShowPanel(gameObject, false);
    }

    #endregion

    public bool PanelOption
    {
        set
        {
            if (value)
            {
                m_SuccessView.gameObject.SetActive(true);
                m_FailedView.gameObject.SetActive(false);
            }
            else
            {
                m_SuccessView.gameObject.SetActive(false);
                m_FailedView.gameObject.SetActive(true);
            }
        }
    }
    public int DiamondCount
    {
        set
        {
            // The label component is looked up on each assignment rather than cached.
            m_DiaLabel.GetComponent<UILabel>().text = value.ToString();
        }
    }
}
