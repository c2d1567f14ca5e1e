/*
 * Quit confirmation in the lobby. Cancel and continue both hide this panel through the lobby
 * manager, and quit calls Application.Quit, which has no effect in the editor.
 */
using UnityEngine;

public class CQuitGamePanel : MonoBehaviour
{
    private CLobbyManager m_lm;

    void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
    }

    public void OnCancel()
    {
        m_lm.ReqShowPanel(gameObject, false);
    }

    public void OnContinueButton()
    {
        m_lm.ReqShowPanel(gameObject, false);
    }

    public void OnQuitButton()
    {
        Application.Quit();
    }
}
