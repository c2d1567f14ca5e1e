/*
 * Keeps the state of a yes/no dialog. Awake finds the title and question labels, and the Title and
 * Message setters write straight into them, so they work only after Awake. Each button handler
 * clears OnShow and records Result, so a caller can watch OnShow turn false and then read the
 * answer.
 */
using UnityEngine;

public class CYesNoPanel : MonoBehaviour {
    UILabel m_lbQuestionText;
    UILabel m_lbTitleText;

    string strTitle;
    string strMessage;

	public string Title
	{
		set { 
			strTitle = value;
			m_lbTitleText.text = strTitle;
		}
	}

	public string Message
	{
		set { 
			strMessage = value;
			m_lbQuestionText.text = strMessage;
		}
	}

    bool m_bOnShow;

    public bool OnShow
    {
        set { m_bOnShow = value; }
        get { return m_bOnShow; }
    }

    bool m_bResult;

    public bool Result
    {
        get { return m_bResult; }
    }

	void Awake()
	{
		m_lbQuestionText = transform.FindChild("QuestionLabel").GetComponent<UILabel>();
		m_lbTitleText = transform.FindChild("TitleLabel").GetComponent<UILabel>();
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
    /// Closing the dialog counts as a no.
    /// </summary>
    public void OnCancel()
    {
		m_bOnShow = false;
		m_bResult = false;
    }
}
