/*
 * Shows one entry in the heart-message list and lets the player act on it. SetMessage stores the
 * message and calls RefreshMessage. RefreshMessage drops the entry if the sender is missing from
 * CFriendManager's friend map; otherwise it fills the name, text, picture and age, and shows
 * either the get or the send button. Both buttons lead to OnClickedGetButton. A received heart
 * adds one heart, and a request asks for confirmation and sends a heart back. Either way the
 * message is then accepted, removed from CUserInfo's list, and the list panel is rebound without a
 * reload.
 */
using System.Collections;
using UnityEngine;

public class CMessageAreaPanel : MonoBehaviour
{
    CMessage m_Message;
    int m_iIndex;
    UILabel m_NameLabel;
    UI2DSprite m_FriendPic;
    UILabel m_ContentsLabel;
    UILabel m_TimeLabel;
    GameObject m_GetButton;
    GameObject m_SendButton;
    /// <summary>
    /// Set while CoOnClickedGetButton is running, so a second tap during the confirmation or send
    /// wait is ignored; it is cleared on cancel and when the message has been handled.
    /// </summary>
    bool m_bOnClickedGetButton = false;


    // Use this for initialization
    void Awake()
    {
        // The child names must match the row prefab; SetMessage relies on these references, so it
        // can only be called once Awake has run.
        m_NameLabel = transform.FindChild("NameLabel").GetComponent<UILabel>();
        m_FriendPic = transform.FindChild("FriendPic").GetComponent<UI2DSprite>();
        m_ContentsLabel = transform.FindChild("ContentsLabel").GetComponent<UILabel>();
        m_TimeLabel = transform.FindChild("TimeLabel").GetComponent<UILabel>();
        m_GetButton = transform.FindChild("GetButton").gameObject;
        m_SendButton = transform.FindChild("SendButton").gameObject;
        m_bOnClickedGetButton = false;
    }

    public void SetMessage(CMessage message, int iIndex)
    {
        m_Message = message;
        m_iIndex = iIndex;

        RefreshMessage();
    }

    public void RefreshMessage()
    {
        m_NameLabel.text = m_Message.sendName;
        CFriendInfoEx iDalgonaFriend = null;
        // A sender missing from the friend map removes its own message, makes the list panel
        // request the messages again with Refresh(true), and hides this row. The rest of the
        // method is skipped, so the friend used below is never null.
        if (!CFriendManager.m_mapFriendInfoEx.TryGetValue(m_Message.sendId, out iDalgonaFriend))
        {
            // 친구가 아니니..지우며~~
            CUserInfo.Instance.m_UserMessage.Remove(m_Message);
            CLobbyManager.THIS.RefreshMenuSlot();
            CLobbyManager.THIS.IMessagePanel.Refresh(true);            
            gameObject.SetActive(false);

            return;
        }

        // Only the exact string "send" marks a received heart; any other value, including null, is
        // treated as a request and offers the send button instead.
        if(m_Message.sendContents != "send")
        {
            m_ContentsLabel.text = Localization.Get("SENTREQUESTFORHEART");
            m_GetButton.SetActive(false);
            m_SendButton.SetActive(true);
        }
        else
        {
            m_ContentsLabel.text = Localization.Get("SENTHEARTPRESENT");
            m_GetButton.SetActive(true);
            m_SendButton.SetActive(false);
        }

        // 친구 사진
        if( null == iDalgonaFriend.picture )
        {
            m_FriendPic.sprite2D = CLobbyManager.THIS.spFriendNull;
        }
        else
        {
            m_FriendPic.sprite2D = iDalgonaFriend.picture;

            // The fixed 76 by 78 size is applied only to a real friend picture; the placeholder
            // sprite keeps the widget's current size.
            m_FriendPic.height = 78;
            m_FriendPic.width = 76;
        }

        CalcTime();
    }


    /// <summary>
    /// The message's age is counted in minutes: sendTime and getTime are divided by 1000 then 60,
    /// so both are treated as milliseconds.
    /// </summary>
    void CalcTime()
    {
        Debug.Log(m_Message.sendTime);
        // Integer division truncates: a message sent 5,400,000 ms ago gives 90 minutes, which the
        // hour branch turns into 1.
        long diffMinutes = (CUserInfo.getTime() - m_Message.sendTime) / 1000 / 60;

        // Under 10 minutes reads as just now, 10 to 59 as minutes, 60 to 1439 as whole hours, and
        // 1440 or more as whole days. A negative difference also lands in the first branch.
        if (10 > diffMinutes)
        {
            m_TimeLabel.text = Localization.Get("Justnow");
        }
        else if (10 <= diffMinutes && 60 > diffMinutes)
        {
            m_TimeLabel.text = diffMinutes + Localization.Get("minutesago");
        }
        else if (60 <= diffMinutes && 1440 > diffMinutes)
        {
            long time = diffMinutes / 60;
            m_TimeLabel.text = time + Localization.Get("hoursago");
        }
        else if (1440 <= diffMinutes)
        {
            // Example: 3000 minutes gives 3000 / 60 = 50 hours, then 50 / 24 = 2 days.
            long time = diffMinutes / 60 / 24;
            m_TimeLabel.text = time + Localization.Get("daysago");
        }
    }
    #region 버튼처리
    /// <summary>
    /// Which coroutine runs decides the outcome: the heart-full notice leaves the message in the
    /// list, while the other path consumes it.
    /// </summary>
    public void OnClickedGetButton()
    {
        //하트 꽉찼을때 보낸 하트만 안받아짐. 보내는 하트와 요청은 무조건 가능.
        if (CUserInfo.Instance.HeartCount >= CUserInfo.Instance.HeartCountMax && m_Message.sendContents == "send")
        {
            StartCoroutine(CoHeartCountMax());
        }
        else
        {
            StartCoroutine(CoOnClickedGetButton());
        }
    }

    IEnumerator CoHeartCountMax()
    {
        // 하트 보유량이 충분합니다 Ok
        CLobbyManager.THIS.IOkPanel.Title = Localization.Get("HeartMaxTitle");
        CLobbyManager.THIS.IOkPanel.Message = Localization.Get("HeartMaxMessage");
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
        CLobbyManager.THIS.RefreshShowPanel();
    }


    IEnumerator CoOnClickedGetButton()
    {
        if (m_bOnClickedGetButton)
            yield break;

        m_bOnClickedGetButton = true;

        // A received heart is queued as a "Heart" reward and added straight to HeartCount, with no
        // confirmation step.
        if(m_Message.sendContents == "send")
        {
            CAdvManager.m_RewardList.Add("Heart");

            CUserInfo.Instance.HeartCount += 1;
        }
        else
        { 
            CLobbyManager.THIS.IYesNoPanel_Heart.Title = "하트 보내기";
            CLobbyManager.THIS.IYesNoPanel_Heart.Message = string.Format("{0} 님에게\n하트를 선물합니다.\n카카오톡 메시지가 전송됩니다.", m_Message.sendName);
            CLobbyManager.THIS.MenuMode = true;
            // Waits for the yes/no answer; declining clears the guard flag and leaves the message
            // in the list.
            yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel(CLobbyManager.THIS.IYesNoPanel_Heart));
            CLobbyManager.THIS.RefreshShowPanel();
            if (!CLobbyManager.THIS.IYesNoPanel_Heart.Result)
            {
                m_bOnClickedGetButton = false;
                yield break;
            }
            
            // Kakao 하트 보내기
            yield return StartCoroutine(CKakaoManager.Instance.KakaoSendMessage(CKakaoManager.SendHeart, m_Message.sendId, KakaoLocalUser.Instance.nickName, "send", 0));

            bool bSendOK = false;
            string strTitle = string.Empty;
            string strMessage = string.Empty;
            // A completed send counts as success outright. Otherwise the error code decides: codes
            // 0 and 10 also count as success, and the listed codes map to notices.
            if (CKakaoManager.Instance.m_bSendLinkGameMessagComplete)
            {
                bSendOK = true;
            }
            else
            {
                switch (CKakaoManager.Instance.m_iKakaoErrorCode)
                {
                    case 0: // K_OK K_OK	카카오링크 전송에 성공한 경우
                    case 10: // K_NOT_REGISTERED_USER	카카오링크 메시지 발송 대상이 앱에 가입하지 않은 유저인 경우
                        bSendOK = true;
                        break;
                    case -16: // K_BLOCKED_SENDER	메시지 수신 차단한 유저에게 카카오링크 전송하는 경우
                        strTitle = "알림";
                        strMessage = "메시지 수신을\n차단한 유저입니다.";
                        break;
                    case -17: // K_BLOCKED_INVITE	초대 메시지 수신을 차단한(올드버전: 메시지 수신을 차단한) 유저에게 카카오링크 전송하는 경우
                        strTitle = "알림";
                        strMessage = "초대 메시지 수신을\n차단한 유저입니다.";
                        break;
                    case -31: // K_BLOCKED_MESSAGE	친구톡 발신 횟수를 초과한 경우
                        strTitle = "알림";
                        strMessage = "하트 발송 간격이\n너무 짧아서 보낼 수 없어요.";
                        break;
                    case -30: // K_INVITE_RATE_LIMIT_EXCEEDED	메시지 발송 대상은 KakaoTalk가 설치되어있으나 앱과 메시지를 송수신한 적이 없는 유저이며, 1일 발신한계 횟수: 30회
                        strTitle = "알림";
                        strMessage = "1일 초대 횟수\n30회를 초과하였습니다.";
                        break;
                    default:
                        strTitle = "Error";
                        strMessage = string.Format("({0}) {1}", CKakaoManager.Instance.m_iKakaoErrorCode.ToString(), CKakaoManager.Instance.m_strKakaoErrorMessage);
                        break;
                }
            }

            if (bSendOK)
            {
                // Only a successful send queues the "HeartSend" reward.
                CAdvManager.m_RewardList.Add("HeartSend");
            }
            else
            {
                CLobbyManager.THIS.IOkPanel.Title = strTitle;
                CLobbyManager.THIS.IOkPanel.Message = strMessage;
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                CLobbyManager.THIS.RefreshShowPanel();                
            }            
        }
        //메시지 지우기
        CKakaoManager.Instance.KakaoGameMessageAccept(m_Message.messageId);
        CUserInfo.Instance.m_UserMessage.Remove(m_Message);
        CLobbyManager.THIS.IMessagePanel.Refresh(false);
        CLobbyManager.THIS.RefreshMenuSlot();
        m_bOnClickedGetButton = false;
    }
    #endregion
}
