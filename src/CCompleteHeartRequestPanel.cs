/*
 * Shows a heart-request completion message and closes itself through the lobby manager on
 * continue.
 */
using UnityEngine;

public class CCompleteHeartRequestPanel : MonoBehaviour {

	void Awake()
	{

	}

	public void OnContinueButton()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}
	

	public string Message
	{ 
		// Looks up ReqLabel on every set.
		set { transform.FindChild("ReqLabel").GetComponent<UILabel>().text = value; }
	}
}
