/*
 * Closes this booster market panel through the lobby manager when it is cancelled.
 */
using UnityEngine;

public class CBoosterMarketPanel : MonoBehaviour {
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}
}
