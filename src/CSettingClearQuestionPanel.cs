/*
 * A question panel whose SetItem property stores a string and shows it in parentheses, so "X"
 * appears as "( X )". Awake finds the lobby manager by name and caches the label.
 */
using UnityEngine;

public class CSettingClearQuestionPanel : MonoBehaviour 
{
    private CLobbyManager m_lm;
    private string m_strSetItem;
    private UILabel m_lbSetItem;

    public string SetItem
    {
        get
        {
            return m_strSetItem;
        }
        set
        {
            m_strSetItem = value;
            m_lbSetItem.text = "( " + m_strSetItem + " )";
        }
    }
    void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
        m_lbSetItem = transform.FindChild("SetItemLabel").GetComponent<UILabel>();
    }
    public void OnNoButton()
    {
       
    }
    public void OnYesButton()
    {
        
    }

    public void OnCancel()
    {

    }
}
