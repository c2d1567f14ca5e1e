/*
 * Shows the result of a costume purchase. The SetMode setter picks the success or failure view.
 * The continue button then either opens a currency shop or reloads the costume shop. m_GoldCotume,
 * set from outside, decides which currency shop a failure leads to, and cancel slides the panel
 * away and destroys it.
 */
using UnityEngine;

public class CRequestCostumePanel : MonoBehaviour
{
    private GameObject m_Success;
    private GameObject m_Failed;
    private GameObject m_FailedContinue;
    private GameObject m_SuccessContinue;

    public bool m_GoldCotume = false;    // 골드 코스튬 구매인지

    private int m_Mode = 0;

    private void Awake()
    {
        m_Success = transform.FindChild("Success").gameObject;
        m_Failed = transform.FindChild( "Failed" ).gameObject;

        m_FailedContinue = transform.FindChild( "ContinueButton" ).gameObject;
        m_SuccessContinue = transform.FindChild( "ContinueButton" ).gameObject;
    }

    public int SetMode
    {
        set
        {
            m_Mode = value;
            // Mode 0 shows success and 1 shows failure; any other value is stored but leaves both
            // views as they were.
            switch(m_Mode)
            {
                case 0:
                    m_Success.SetActive(true);
                    m_Failed.SetActive(false);
                    break;
                case 1:
                    m_Failed.SetActive(true);
                    m_Success.SetActive(false);
                    break;
            }

        }
    }

    #region UIEvent

    public void OnCancel()
    {
        LeanTween.moveLocalY( gameObject, 800, 0.25f ).setEase( LeanTweenType.easeInBack );
        // The panel is destroyed, not just hidden, one second after the 0.25 second slide starts.
        Destroy( gameObject, 1f );    //애니메이션 길이
    }

    public void OnClickContinue()
    {

        if (m_Mode == 1)        // Fail Panel 이면 충전 창 보이게 한다
        {
            // 동전 교환인지 화폐상점인지 확인
            if( m_GoldCotume )
            {
                CLobbyManager.THIS.ReqShowPanel( CLobbyManager.THIS.IGoldMarketPanel.gameObject );
            }
            else
            {
                CLobbyManager.THIS.ReqShowPanel( CLobbyManager.THIS.IDiamondMarketPanel.gameObject );
            }
        }
        else                    // Success Panel 이면 코스튬 상점 Refresh 후에 다시 띄워 준다.
        {
            // Hiding, refreshing and showing again makes the shop redraw with the new costume
            // state. Any mode other than 1, including the default 0, takes this path.
            CLobbyManager.THIS.ReqShowPanel( CLobbyManager.THIS.ICostumeMarketPanel.gameObject, false );
            CLobbyManager.THIS.ICostumeMarketPanel.Refresh();
            CLobbyManager.THIS.ReqShowPanel( CLobbyManager.THIS.ICostumeMarketPanel.gameObject );
        }
    }

    #endregion
}
