/*
 * Kakao variant of the invitation dialog. SetMode writes a title and a message template containing
 * {0}, and FriendName fills that template. OnShow and Result carry the answer, and OnCancel gives
 * the false result.
 */
using UnityEngine;

public class CResultFriendInvitePanel_kakao : MonoBehaviour 
{
    private UILabel m_TitleLabel;
    private UILabel m_Message;

    private bool m_bOnShow;
    private bool m_bResult;

    private void Awake()
    {
        m_TitleLabel = transform.FindChild( "TitleLabel" ).GetComponent<UILabel>();
        m_Message = transform.FindChild( "Message" ).GetComponent<UILabel>();

        // 테스트용
        SetMode(3);
        // Mode 3's message has no {0}, so this name leaves the text unchanged.
        FriendName = "aa";
    }

    public void SetMode( int mode )
    {
        // 0 : 베프 초대, 1 : 친구 초대, 2 : 하트 요청, 3 : 하트 보내기
        if ( mode == 0 )
        {
            m_TitleLabel.text = "베프 초대하기";
            m_Message.text = "{0} 베스트 프렌드님을\n보물을 찾고팡!에 초대합니다.\n\n카카오톡 메시지가 전송됩니다.";
        }
        else if ( mode == 1 )
        {
            m_TitleLabel.text = "친구 초대하기";
            m_Message.text = "{0} 님을\n보물을 찾고팡!에 초대합니다.\n\n카카오톡 메시지가 전송됩니다.";
        }
        else if ( mode == 2 )
        {
            m_TitleLabel.text = "보물 나누기";
            m_Message.text = "골드를 선물받았어요!\n{0} 님에게\n감사 하트를 보내시겠어요?\n카카오톡 메시지가 전송됩니다.";
        }
        else if ( mode == 3 )
        {
            m_TitleLabel.text = "보물 나누기";
            m_Message.text = "친구와 보물을 함께 나눕니다.\n\n카카오톡 메시지가 전송 됩니다.";
        }
    }

    public void SetMode( CResultFriendInvitePanel.ResultFriendInMode mode )
    {
        // Values outside 0 to 3 leave both labels unchanged.
        SetMode( (int)mode );
    }

    public string FriendName
    {
        set
        {
            // Formats the current message text, so it must come after SetMode and works once per
            // SetMode. For example, mode 1 with "A" gives "A 님을...", after which no placeholder is
            // left.
            m_Message.text = string.Format( m_Message.text, value );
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

    public void OnYesButton()
    {
        m_bOnShow = false;
        m_bResult = true;
    }

    public void OnCancel()
    {
        m_bOnShow = false;
        m_bResult = false;
    }
}
