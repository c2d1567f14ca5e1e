/*
 * Holds the state of a yes/no purchase prompt: callers set Title, Message and OnShow, and each
 * button handler clears OnShow and records Result, which is true only from the yes button.
 */
using UnityEngine;
using System;

public class CBuyNowPanel : MonoBehaviour
{
    private UILabel m_lbTitle = null;
    private UILabel m_lbMessage = null;

    private bool m_bOnShow = false;
    private bool m_bResult = false;

    void Awake() {
        // Awake needs children named TitleLabel and Message, each with a UILabel, before Title or
        // Message can be set.
        m_lbTitle = this.transform.FindChild("TitleLabel").GetComponent<UILabel>();
        m_lbMessage = this.transform.FindChild("Message").GetComponent<UILabel>();
    }

    public String Title {
        set {
            m_lbTitle.text = value;
        }
    }     

    public String Message {
        set {
            m_lbMessage.text = value;
        }
    }
    
    public bool OnShow {
        get {
            return m_bOnShow;
        }
        set {
            m_bOnShow = value;        
        }
    }

    public bool Result {
        get {
            return m_bResult;
        }
    }

    public void OnYesButton() {
        m_bOnShow = false;
        m_bResult = true;
    }

    public void OnNoButton() {
        m_bOnShow = false;
        m_bResult = false;
  }

  /// <summary>
  /// Cancel ends the prompt the same way as the no button.
  /// </summary>
  public void OnCancel()
  {
	  m_bOnShow = false;
	  m_bResult = false;
  }
}
