/*
 * Closes the diamond market panel through the lobby manager on cancel.
 */
using UnityEngine;

public class CDiamondMarketPanel : MonoBehaviour 
{
	void Awake()
	{
	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IDiamondMarketPanel.gameObject, false, false);
	}
}
