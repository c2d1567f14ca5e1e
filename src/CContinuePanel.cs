/*
 * Message panel with settable title and message text; the OK and cancel buttons both close it
 * through the lobby manager with identical arguments.
 */
using UnityEngine;

public class CContinuePanel : MonoBehaviour {
	
	string strMessage;
	string strTitle;

	UILabel m_lbMessage;
	UILabel m_lbTitleText;

	/// <summary>
	/// Both setters write to labels found in Awake, so they must only be called after Awake has
	/// run.
	/// </summary>
	public string Message { set { strMessage = value; m_lbMessage.text = strMessage; } }
	public string Title { set { strTitle = value; m_lbTitleText.text = strTitle; } }

	void Awake()
	{
		m_lbMessage = transform.FindChild("MessageLabel").GetComponent<UILabel>();
		m_lbTitleText = transform.FindChild("TitleLabel").GetComponent<UILabel>();
	}

	public void OnOkButton()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);
	}

	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);
	}
}
