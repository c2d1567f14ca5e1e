/*
 * Caches the lobby manager on Awake and takes no action when clicked.
 */
using UnityEngine;

public class CPurchaseGoldConfirmPanel : MonoBehaviour
{
    private int m_iGoldCount;
    private int m_iDiamondCount;

    private CLobbyManager m_lm;

    void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
    }

    void OnClick()
    {
    }
}
