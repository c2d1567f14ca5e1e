/*
 * Finds the game manager on Awake and has it hide this diamond market panel on cancel.
 */
using UnityEngine;

public class CDiamondMarketPanel_Level : MonoBehaviour
{
    private CGameManager m_gm;

    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
    }

    public void OnCancel()
    {
        m_gm.ReqShowPanel(this.gameObject, false, false);
    }
}
