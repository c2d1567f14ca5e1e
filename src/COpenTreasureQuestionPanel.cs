/*
 * Yes/cancel prompt shown before a treasure box opens. Yes hides this prompt through the lobby
 * manager and then shows the treasure panel, and cancel only hides the prompt.
 */
using UnityEngine;

public class COpenTreasureQuestionPanel : MonoBehaviour
{
    private CLobbyManager m_lm;

    void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();

    }

    void OnEnable()
    {
    }

    public void OnYesButton()
    {
        m_lm.ReqShowPanel(m_lm.IOpenTreasureQuestionPanel.gameObject, false);
        m_lm.ReqShowPanel(m_lm.IOpenTreasurePanel.gameObject, true);
    }

    public void OnCancel()
    {
        m_lm.ReqShowPanel(m_lm.IOpenTreasureQuestionPanel.gameObject, false);
    }
}
