/*
 * A yes/no invitation dialog. SetMode shows the friend list view for mode 0 and the friend select
 * view for any other value. InviteGold and FriendName fill its labels, and the buttons report the
 * answer through two flags.
 */
using UnityEngine;

public class CResultFriendInvitePanel : MonoBehaviour 
{
    /// <summary>
    /// The Kakao invitation panel's SetMode casts these to int, so bestfriend, moves5 and heart act
    /// as modes 0, 1 and 2.
    /// </summary>
    public enum ResultFriendInMode { bestfriend, moves5, heart }

    private GameObject m_FriendList;
    private GameObject m_FriendSelect;

    private UILabel m_FriendInviteGold;
    private UILabel m_FriendName;

    private bool m_bOnShow;
    private bool m_bResult;

    private void Awake()
    {
        m_FriendList = transform.FindChild("FriendList").gameObject;
        m_FriendSelect = transform.FindChild("FriendSelect").gameObject;
        m_FriendName = m_FriendSelect.transform.FindChild("FriendName").GetComponent<UILabel>();
        m_FriendInviteGold = m_FriendList.transform.FindChild("Message3").GetComponent<UILabel>();
    }

    public string InviteGold
    {
        set
        {
            // A value of "300" is shown as "+300G".
            m_FriendInviteGold.text = "+" + value + "G";
        }
    }

    public void SetMode(int mode)
    {
        // mode == 0 친구 초대, mode==1 베프 초대
        if (mode == 0)
        {
            m_FriendList.SetActive(true);
            m_FriendSelect.SetActive(false);
        }
        else
        {
            m_FriendList.SetActive(false);
            m_FriendSelect.SetActive(true);
        }
    }
    public string FriendName
    {
        set
        {
            m_FriendName.text = value;
        }
     }

    public bool OnShow
    {
        get
        {
            return m_bOnShow;
        }
        set
        {
            m_bOnShow = value;
        }
    }
    public bool Result
    {
        get
        {
            return m_bResult;
        }
    }

    /// <summary>
    /// Each handler clears OnShow and sets Result, true only for yes. A caller watching OnShow can
    /// read Result once it turns false.
    /// </summary>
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
