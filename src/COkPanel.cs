/*
 * Message box whose OK and cancel handlers both just clear OnShow, ending in the same state.
 */
using UnityEngine;

public class COkPanel : MonoBehaviour {

    UILabel m_lbMessage;
    UILabel m_lbTitleText;

    public bool OnShow;

    public string Title
    {
        set
        {
            m_lbTitleText.text = value;
        }
    }

    public string Message
    {
        set
        {
            m_lbMessage.text = value;
        }
    }

	/// <summary>
	/// The labels are bound here, so Title and Message must not be set before Awake runs.
	/// </summary>
	void Awake()
    {
        m_lbMessage = transform.FindChild("MessageLabel").GetComponent<UILabel>();
        m_lbTitleText = transform.FindChild("TitleLabel").GetComponent<UILabel>();
    }

    public void OnOkButton()
    {
        OnShow = false;
    }
    
    public void OnCancel()
    {
        OnShow = false;
    }
}
