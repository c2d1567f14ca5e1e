/*
 * Holds the state of an invite dialog. SetMode shows one of the Sending, InviteSent and
 * InviteFailed children. The three buttons clear OnShow and set Result, which is true only after
 * Yes.
 */
using UnityEngine;

public class CFriendInvitePanel : MonoBehaviour 
{
	GameObject			m_Sending;
	GameObject			m_InviteSent;
	GameObject			m_InviteFailed;

	UILabel				m_FriendName;

	bool				m_bOnShow = false;
	bool				m_bResult = false;

	void Awake()
	{
		m_Sending 		= transform.FindChild("Sending").gameObject;
		m_InviteSent 	= transform.FindChild("InviteSent").gameObject;
		m_InviteFailed	= transform.FindChild("InviteFailed").gameObject;
	}

	/// <summary>
	/// Mode 0, 1 or 2 selects the child; any other value leaves the current display unchanged.
	/// </summary>
	public void SetMode(int mode)
	{
		if( 0 == mode )
		{
			m_Sending.SetActive(true);
			m_InviteSent.SetActive(false);
			m_InviteFailed.SetActive(false);
		}
		else if( 1 == mode )
		{
			m_Sending.SetActive(false);
			m_InviteSent.SetActive(true);
			m_InviteFailed.SetActive(false);
		}
		else if( 2 == mode )
		{
			m_Sending.SetActive(false);
			m_InviteSent.SetActive(false);
			m_InviteFailed.SetActive(true);
		}
	}

	public bool OnShow
	{
		get { return m_bOnShow; }
		set { m_bOnShow = value; }
	}

	public bool Result
	{
		get { return m_bResult; }
	}

	public void OnYesButton()
	{
		m_bOnShow = false;
		m_bResult = true;
	}

	public void OnNoButton()
	{
		m_bOnShow = false;
		m_bResult = false;
	}

	/// <summary>
	/// Cancel counts as a No answer.
	/// </summary>
	public void OnCancel()
	{
		m_bOnShow = false;
		m_bResult = false;
	}

}
