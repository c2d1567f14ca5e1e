/*
 * Closes this booster market panel through the game manager when it is cancelled.
 */
using UnityEngine;

public class CBoosterMarketPanel_Level : MonoBehaviour
{
    public void OnCancel()
    {
        CGameManager.THIS.ReqShowPanel(this.gameObject, false, false);
    }
}
