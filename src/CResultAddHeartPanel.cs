/*
 * Shows the outcome of adding hearts. PanelOption activates either the success title or the
 * failure title. Both the continue and cancel buttons only ask the lobby manager to hide the
 * panel, and the stored flag is not read again in the class.
 */
using UnityEngine;

public class CResultAddHeartPanel : MonoBehaviour
{
    private Transform m_SuccessView;
    private Transform m_FailedView;
    private bool m_bSuccess = false;

    private void Awake()
    {
        m_SuccessView = transform.FindChild( "TitleLabel_Success" ).transform;
        m_FailedView = transform.FindChild( "TitleLabel_Faild" ).transform;
    }

    #region UIEvent

    public void OnContinueButton()
    {
        CLobbyManager.THIS.ReqShowPanel( gameObject, false );
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel( gameObject, false );
    }

    #endregion

    public bool PanelOption
    {
        set
        {
            m_bSuccess = value;
            if ( m_bSuccess )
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
