/*
 * Shows a heart-send completion message; continue and cancel both close it the same way.
 */
using UnityEngine;

public class CCompleteHeartSendPanel : MonoBehaviour {

	void Awake()
	{

	}

	public void OnContinueButton()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}
	
	public string Message
	{ 
		// Looks up SendLabel on every set; there is no getter.
		set { transform.FindChild("SendLabel").GetComponent<UILabel>().text = value; }
	}
}
