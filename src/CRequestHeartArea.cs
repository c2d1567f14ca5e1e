/*
 * Shows one friend row in the heart-request list. FriendInfoSet stores a friend record, and
 * RefreshFriendInfo fills the name, picture and request button state from it. Pressing the button
 * runs a coroutine that asks for confirmation, sends a request message through the Kakao manager,
 * and then either stamps the friend's request time or shows the error in an OK panel.
 * m_bOnRequestButton blocks a second run while one is in progress and is cleared on each enable.
 */
using UnityEngine;
using System.Collections;

public class CRequestHeartArea : MonoBehaviour 
{
    private CLobbyManager m_lm;

    private CFriendInfoEx m_FriendInfoEx;
    private UI2DSprite m_FriendPic;
    private UILabel m_FriendNameLabel;
    private GameObject m_RequestButton;
    private GameObject m_RequestButtonFalse;
    private bool m_bOnRequestButton;
    private void Awake()
    {
        m_lm = GameObject.Find( "LobbyManager" ).GetComponent<CLobbyManager>();
        m_FriendPic = transform.FindChild( "RequestFriend" ).transform.FindChild( "Friend" ).GetComponent<UI2DSprite>();
        m_FriendNameLabel = transform.FindChild( "RequestFriend" ).transform.FindChild( "NameLabel" ).GetComponent<UILabel>();
        m_RequestButton = transform.FindChild( "RequestButton" ).gameObject;
        m_RequestButtonFalse = transform.FindChild( "RequestButtonFalse" ).gameObject;
    }

    void OnEnable()
    {
        m_bOnRequestButton = false;
    }
    public void FriendInfoSet( CFriendInfoEx FriendInfoEx )
    {
        m_FriendInfoEx = FriendInfoEx;
        RefreshFriendInfo();
    }

    public void RefreshFriendInfo( bool bAll = true )
    {
        // A row without a record or without an id hides itself and sets nothing else.
        if ( m_FriendInfoEx == null || m_FriendInfoEx.id == null )
        {
            this.gameObject.SetActive( false );
            return;
        }

        // With bAll false, only the request button state is updated and the name and picture stay
        // as they are.
        if ( bAll )
        {
            m_FriendNameLabel.text = m_FriendInfoEx.name;

            if ( null != m_FriendInfoEx.picture )
            {
                m_FriendPic.sprite2D = m_FriendInfoEx.picture;
                // Friend pictures are forced to 41 by 41, while the placeholder sprite keeps
                // whatever size the widget already has.
                m_FriendPic.height = 41;
                m_FriendPic.width = 41;
            }
            else
            {
                m_FriendPic.sprite2D = CLobbyManager.THIS.spFriendNull;
            }
        }
        // 요청하기 버튼
        if ( m_FriendInfoEx.messageBlocked || ( CServerManager.Instance.GetSlotCoolMin( m_FriendInfoEx.heartT1 ) <= 60 ) )
        {
            // The disabled button is shown when the friend blocks messages, or when GetSlotCoolMin
            // for the last request time heartT1 returns 60 or less.
            m_RequestButtonFalse.SetActive( true );
            m_RequestButton.SetActive( false );
        }
        else
        {
            m_RequestButtonFalse.SetActive( false );
            m_RequestButton.SetActive( true );
        }
    }

    #region UiEvent

    public void OnRequestButton()
    {
        StartCoroutine( CoRequestButton() );
    }

    private IEnumerator CoRequestButton()
    {
        // Stops a second tap while the dialog or the send is still running.
        if ( m_bOnRequestButton )
            yield break;

        m_bOnRequestButton = true;

        // 친구에게 하트 요청을 하겠습니까?
        CLobbyManager.THIS.IYesNoPanel_Heart.Title = "하트 요청";
        CLobbyManager.THIS.IYesNoPanel_Heart.Message = m_FriendInfoEx.name + " 님에게\n하트를 요청합니다.\n카카오톡 메시지가 전송됩니다.";
        CLobbyManager.THIS.MenuMode = true;

        // yes / no
        yield return StartCoroutine( CCoFuncEx.CoShowYesNoPanel( CLobbyManager.THIS.IYesNoPanel_Heart ) );
        CLobbyManager.THIS.RefreshShowPanel();
        // Declining clears the guard so the button can be pressed again.
        if ( CLobbyManager.THIS.IYesNoPanel_Heart.Result == false )
        {
            m_bOnRequestButton = false;
            yield break;
        }

        // 요청하기 버튼 활성/비활성 결정.
        m_RequestButton.SetActive( false );
        // The button switches to its disabled look before sending and is not switched back here,
        // even after an error; the next RefreshFriendInfo decides it again.
        m_RequestButtonFalse.SetActive( true );

        // 카카오 메세지 보내기 ( client 에서 콜함. )
        yield return StartCoroutine( CKakaoManager.Instance.KakaoSendMessage( CKakaoManager.RequestHeart, m_FriendInfoEx.id, KakaoLocalUser.Instance.nickName, "req", 0 ) );

        bool bSendOK = false;
        string strTitle = string.Empty;
        string strMessage = string.Empty;
        // Success is either the manager's completion flag or error code 0 or 10. Codes -31, -30
        // and -16 get their own notice text, and any other code shows the code and the manager's
        // message under an "Error" title.
        if( CKakaoManager.Instance.m_bSendLinkGameMessagComplete )
        {
            bSendOK = true; // success
        }
        else
        {
            // fail
            switch ( CKakaoManager.Instance.m_iKakaoErrorCode )
            {
                case -31:   //너무 짧은 간격 메시지 호출 시도
                    strTitle = "알림";
                    strMessage = "하트 요청 간격이\n너무 짧아서 보낼 수 없어요.";
                    break;

                case -30:   //일일 메시지 횟수 초과
                    strTitle = "알림";
                    strMessage = "1일 초대 횟수\n30회를 초과하였습니다.";
                    break;

                case -16:   //수신차단 유저에게 보냄
                    strTitle = "알림";
                    strMessage = "메시지 수신을\n차단한 유저입니다.";
                    break;

                case 0:
                case 10:
                    bSendOK = true;
                    break;
                default:
                    strTitle = "Error";
                    strMessage = string.Format( "({0}) {1}",
                    CKakaoManager.Instance.m_iKakaoErrorCode.ToString(),
                        CKakaoManager.Instance.m_strKakaoErrorMessage );
                    break;
            }
       }

        // On success, the friend's entry in the shared map, looked up by id, gets the current time
        // as heartT1, which feeds the cooldown test above. "HeartReq" is also added to the
        // advertisement reward list.
        if( bSendOK )
        {

            // 하트 요청 횟수 갱신
            CFriendManager.m_mapFriendInfoEx[ m_FriendInfoEx.id ].heartT1 = CUserInfo.getTime();

            // 광고 모드 저장
            CAdvManager.m_RewardList.Add( "HeartReq" );
        }
        else
        {
            CLobbyManager.THIS.IOkPanel.Title = strTitle;
            CLobbyManager.THIS.IOkPanel.Message = strMessage;
            CLobbyManager.THIS.MenuMode = true;

            yield return StartCoroutine( CCoFuncEx.CoShowOkPanel( CLobbyManager.THIS.IOkPanel ) );
            CLobbyManager.THIS.RefreshShowPanel();
        }

        // Reached after success or after the OK panel closes, so the row accepts a new press.
        m_bOnRequestButton = false;
    }

    #endregion
}
