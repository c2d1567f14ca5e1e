/*
 * Invite-complete panel that fills in its reward label from the user's event mode and closes on
 * continue or cancel.
 */
using UnityEngine;

public class CCompleteInvitePanel : MonoBehaviour {
	public UILabel m_lbDiaCount;
	void Start () {
		// An EventMode of 1 selects the first reward text; any other value selects the second.
		if(1 == CUserInfo.Instance.EventMode)
		{
			m_lbDiaCount.text = "50 다이아";
		}
		else
		{
			m_lbDiaCount.text = "10 다이아";
		}
	}
	public void OnContinueButton()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}

	
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
	}
}
