/*
 * Quit-confirmation panel. Cancel and Continue both just hide it, while Quit leaves the level for
 * the lobby through CGameManager.QuitLevel.
 */
using UnityEngine;


public class CQuitLevelPanel : MonoBehaviour
{
    CGameManager m_gm;

    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
    }

    public void OnCancel()
    {
        m_gm.ReqShowPanel(gameObject, false, false);
    }

    public void OnContinueButton()
    {
        m_gm.ReqShowPanel(gameObject, false, false);
    }

    public void OnQuitButton()
    {
        m_gm.QuitLevel(CConfigEx.eGameStauts.Lobby, 0); // 전체 결과는 0
    }
}
