/*
 * Quit confirmation for the game-start scene. Cancel and continue hide the panel the start manager
 * holds as IQuitGamePanel, not necessarily this object, and quit calls Application.Quit.
 */
using UnityEngine;

public class CQuitGamePanel_GameStart : MonoBehaviour
{
    private CGameStartManager m_gm;

    void Awake()
    {
        m_gm = GameObject.Find("GameStartManager").GetComponent<CGameStartManager>();
    }

    public void OnCancel()
    {
        m_gm.ReqShowPanel(m_gm.IQuitGamePanel.gameObject, false);
    }

    public void OnContinueButton()
    {
        m_gm.ReqShowPanel(m_gm.IQuitGamePanel.gameObject, false);
    }

    public void OnQuitButton()
    {
        Application.Quit();
    }

}
