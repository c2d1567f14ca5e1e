/*
 * Closes this not-enough-diamonds notice, or closes it and then opens the diamond market panel.
 */
using UnityEngine;

public class CNotEnoughDiamondPanel : MonoBehaviour
{
    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
    }

    public void OnMarket()
    {
        CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);

        // 마켓 준비 완료.
        CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IDiamondMarketPanel.gameObject, true, false);
    }
}
