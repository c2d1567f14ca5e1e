/*
 * Hides this panel through the lobby manager from both its confirm and cancel handlers.
 */
using UnityEngine;

public class CFindTreasurePanel : MonoBehaviour 
{
	void Awake()
	{
	}

	public void OnWithFriendButton()
	{
	}

	// Confirmed
	public void OkButton()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}

	// Canceled
	public void OnCancel()	
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}
}
