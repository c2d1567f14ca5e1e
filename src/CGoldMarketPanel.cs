/*
 * Closes its own panel through the lobby manager when cancel is pressed.
 */
using UnityEngine;

public class CGoldMarketPanel : MonoBehaviour 
{
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false);
	}
}
