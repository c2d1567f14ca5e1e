/*
 * Keeps the state of a yes/no dialog whose question label sits inside a scroll view with a
 * scrollbar. Awake finds these children, and the Title and Message setters write into the labels,
 * so they work only after Awake. Refresh resets the scroll position. Each button handler clears
 * OnShow and records Result, and cancel counts as no.
 */
using UnityEngine;

public class CYesNoPanel_Provision : MonoBehaviour {
    UILabel m_lbQuestionText;
    UILabel m_lbTitleText;

	UIScrollBar scrollbar;
	UIScrollView scrollview;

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

	// 도대체 왜 TextUI가 재배치가 안되는지 모르겠음
	public void Refresh()
	{
		// Sets the scroll view's local position and its panel's clip offset to fixed values, then
		// updates the scrollbars to match.
		scrollview.transform.localPosition = new Vector3( 0, 400, 0 );

		Vector2 newOffSet = scrollview.GetComponent<UIPanel>().clipOffset;
		newOffSet.y = -281;
		scrollview.GetComponent<UIPanel>().clipOffset = newOffSet;

		scrollview.UpdateScrollbars(false);				// 이 함수가 절대 보이면 안되는 컨트롤 재배치 함수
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
		scrollbar = transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();
		scrollview = transform.FindChild("ScrollView").GetComponent<UIScrollView>();


		// The question label is a child of ScrollView, not of the panel itself.
		m_lbQuestionText = transform.FindChild("ScrollView").FindChild("QuestionLabel").GetComponent<UILabel>();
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

    public void OnCancel()
    {
		m_bOnShow = false;
		m_bResult = false;
    }
}
