/*
 * Closes this not-enough-gold notice, or closes it and then opens the gold market panel.
 */
using UnityEngine;

public class CNotEnoughGoldPanel : MonoBehaviour
{
    CLobbyManager m_lm;

    void Awake()
    {
        // The lobby manager is found by the object name "LobbyManager", so that object must exist
        // when Awake runs.
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
    }

    public void OnCancel()
    {
        m_lm.ReqShowPanel(gameObject, false, false);
    }

    public void OnMarket()
    {
        m_lm.ReqShowPanel(gameObject, false, true);

        // 마켓 준비 완료.
        m_lm.ReqShowPanel(m_lm.IGoldMarketPanel.gameObject, true, false);
    }
}
