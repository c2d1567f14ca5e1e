/*
 * Lobby options panel. Each toggle property stores its flag and shows the child "Off" sprite when
 * the flag is false. It also writes the flag to CConfigEx, and BGM and sound effects also pass it
 * to the lobby manager. Refresh loads three flags from config. OnEnable shows the Kakao section
 * only in Kakao login mode. Logout, leaving the game, support, and coupon flows run as coroutines
 * on the lobby's shared yes/no and OK panels. Each one sets the title and message, sets MenuMode,
 * waits for the panel through CCoFuncEx, then calls RefreshShowPanel.
 */
using UnityEngine;
using System.Collections;

public class COption_LobbyPanel : MonoBehaviour
{
    private CLobbyManager m_lm;

    private UI2DSprite m_spOFFBGM;
    private UI2DSprite m_spOFFSoundEffect;
    private UI2DSprite m_spOFFPushAlarm;
    private UI2DSprite m_spOFFFriendAlarm;
    private UI2DSprite m_spOFFHeart;
    private UI2DSprite m_spOFFKakaoAlarm;

    private UILabel m_lbVersion;
    private UILabel m_lbMemberNumber;

    private GameObject m_KaKaoLogOutButton;
    private GameObject m_LeaveGameButton;
    private GameObject m_KaKao;

    /// <summary>
    /// These defaults match the stored config only after Refresh or a setter has run.
    /// </summary>
    private bool m_bBGM = true;
    private bool m_bSoundEffect = true;
    private bool m_bPushAlarm = true;
    private bool m_bKaKaoAlarm = true;
    private bool m_bHeart = true;
    private bool m_bFriend = true;

    /// <summary>
    /// Guards CoCoupon against a second run while the coupon panel is already open.
    /// </summary>
    private bool m_bOnCoupon = false;

    /// <summary>
    /// The children are found by fixed paths. If a child is renamed, FindChild returns null and the
    /// following call throws.
    /// </summary>
    void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();

        m_spOFFBGM = transform.FindChild("BGM").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
        m_spOFFSoundEffect = transform.FindChild("Sound").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
        m_spOFFPushAlarm = transform.FindChild("Alarm").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
        m_spOFFKakaoAlarm = transform.FindChild("KaKao").FindChild("KakaoAlarm").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();

        m_KaKaoLogOutButton = transform.FindChild("KaKao").transform.FindChild("kakaoLogoutButton").gameObject;
        m_KaKao = transform.FindChild("KaKao").gameObject;
        m_LeaveGameButton = m_KaKao.transform.FindChild("LeaveGame").gameObject;        

        m_lbVersion = transform.FindChild("VersionLabel").GetComponent<UILabel>();
        m_lbMemberNumber = transform.FindChild("KaKao").transform.FindChild("NumberLabel").GetComponent<UILabel>();
    }

    /// <summary>
    /// The Kakao section and the version label are rebuilt on every show, so they follow the
    /// current login mode and app version.
    /// </summary>
    void OnEnable()
    {
        KaKaoLogOutButtonShow();
        Version = Application.version;
    }

    public string UserId
    {
        set
        {
            // Looks up the input child on each assignment instead of caching it.
            transform.FindChild("UserId").GetComponent<UIInput>().value = value;
        }
    }

    public string Version
    {
        set
        {
            // Prefixes the version with a Korean game-version caption.
            m_lbVersion.text = "게임버전 : " + value;
        }
    }

    public string MemberNumber
    {
        get
        {
            return m_lbMemberNumber.text;
        }
        set
        {
            m_lbMemberNumber.text = value;
        }
    }

    public void KaKaoLogOutButtonShow()
    {
        // In Kakao mode the member number label shows the Kakao user id. The alarm "Off" sprite is
        // shown when messages are blocked, the reverse sense of the other toggles, where the
        // sprite shows when the flag is false.
        if (CUserInfo.Instance.LoginMode == CUserInfo.eLoginMode.Kakao)
        {
            m_KaKao.SetActive(true);
            MemberNumber = KakaoLocalUser.Instance.userId;
            m_spOFFKakaoAlarm.gameObject.SetActive(KakaoLocalUser.Instance.messageBlocked);
        }
        else
        {
            m_KaKao.SetActive(false);
        }
    }

    /// <summary>
    /// The setters write back to CConfigEx and the lobby manager, so this also re-applies the
    /// stored audio settings.
    /// </summary>
    public void Refresh()
    {
        BGM = CConfigEx.Instance.BGM;
        SoundEffect = CConfigEx.Instance.SoundEffect;
        PushAlarm = CConfigEx.Instance.PushAlarm;
    }

    public void OnCancel()
    {
        m_lm.ReqShowPanel(m_lm.IOptionPanel.gameObject, false);
    }

    public bool BGM
    {
        get { return m_bBGM; }
        // The order is: flag, then sprite, then stored config, then the lobby manager. So a single
        // toggle updates the display, the saved value and the playing audio together.
        set
        {
            m_bBGM = value;
            m_spOFFBGM.gameObject.SetActive(!m_bBGM);
            CConfigEx.Instance.BGM = m_bBGM;
            m_lm.BGM = m_bBGM;
        }
    }

    /// <summary>
    /// Each button handler flips its flag through the property, so the setter's side effects run as
    /// well.
    /// </summary>
    public void OnBGMButton()
    {
        this.BGM = !this.BGM;
    }

    public bool SoundEffect
    {
        get { return m_bSoundEffect; }
        set
        {
            m_bSoundEffect = value;
            m_spOFFSoundEffect.gameObject.SetActive(!m_bSoundEffect);
            CConfigEx.Instance.SoundEffect = m_bSoundEffect;
            m_lm.SoundEffect = m_bSoundEffect;
        }
    }

    public void OnSoundEffectButton()
    {
        this.SoundEffect = !this.SoundEffect;
    }

    public bool PushAlarm
    {
        get { return m_bPushAlarm; }
        set
        {
            m_bPushAlarm = value;
            m_spOFFPushAlarm.gameObject.SetActive(!m_bPushAlarm);
            CConfigEx.Instance.PushAlarm = m_bPushAlarm;
        }
    }

    public void OnPushAlarmButton()
    {
        this.PushAlarm = !this.PushAlarm;
    }

    public void OnKaKaoAlarmButton()
    {
        StartCoroutine(CoOnKaKaoAlarmButton());
    }

    /// <summary>
    /// Asks the Kakao manager to switch message blocking, then polls every 0.25 s until it reports
    /// completion or an error. The counter is tested before it is incremented, so on the pass where
    /// it has reached 101, after about 25 s of waiting, a timeout error with code -1 is recorded,
    /// and that flag ends the loop.
    /// </summary>
    private IEnumerator CoOnKaKaoAlarmButton()
    {
        Debug.Log("KakaoLocalUser.Instance.messageBlocked : " + KakaoLocalUser.Instance.messageBlocked);
        CKakaoManager.Instance.KakaoMessageBlock();
        int iTryCount = 0;
        while (!CKakaoManager.Instance.m_bOnLocalUserComplete && !CKakaoManager.Instance.m_bOnKakaoError)
        {
            int iRetryCount = 100;
            if (iRetryCount < iTryCount++)
            {
                CKakaoManager.Instance.m_bOnKakaoError = true;
                CKakaoManager.Instance.m_iKakaoErrorCode = -1;
                CKakaoManager.Instance.m_strKakaoErrorMessage = "전송 시간 초과";
            }
            yield return new WaitForSeconds(0.25f);
        }

        Debug.Log("KakaoLocalUser.Instance.messageBlocked : " + KakaoLocalUser.Instance.messageBlocked);

        // The sprite is set from the current blocked state whether the loop ended in completion or
        // in error.
        m_spOFFKakaoAlarm.gameObject.SetActive(KakaoLocalUser.Instance.messageBlocked);
    }


    public bool Heart
    {
        get { return m_bHeart; }
        set
        {
            m_bHeart = value;
            m_spOFFHeart.gameObject.SetActive(!m_bHeart);
            CConfigEx.Instance.HeartMessage = m_bHeart;
        }
    }

    public void OnHeartButton()
    {
        this.Heart = !this.Heart;
    }

    public bool Friend
    {
        get { return m_bFriend; }
        set
        {
            m_bFriend = value;
            m_spOFFFriendAlarm.gameObject.SetActive(!m_bFriend);
            CConfigEx.Instance.ShowFriends = m_bFriend;
        }
    }

    public void OnFriendButton()
    {
        this.Friend = !this.Friend;
    }

    public void OnTermsButton()
    {
        transform.FindChild("UserId").gameObject.SetActive(true);
        this.UserId = CUserInfo.Instance.UserId;
    }

    public void OnKaKaoLogoutButton()
    {
        Debug.Log("OnKaKaoLogoutButton");
        StartCoroutine(CoKaKaoLogoutButton());
    }

    /// <summary>
    /// Asks for confirmation first, and a no stops here. After a Kakao logout, an error shows its
    /// code in the OK panel. On success the login flag is cleared, the Kii user is logged out, and
    /// scene 0 is reloaded.
    /// </summary>
    private IEnumerator CoKaKaoLogoutButton()
    {
        CLobbyManager.THIS.IYesNoPanel.Title = "로그아웃 확인";
        CLobbyManager.THIS.IYesNoPanel.Message = "로그아웃하시겠어요?";
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel(CLobbyManager.THIS.IYesNoPanel));
        // Called right after each dialog closes, so the panels hidden for the dialog come back.
        CLobbyManager.THIS.RefreshShowPanel();
        if (!CLobbyManager.THIS.IYesNoPanel.Result)
        {
            yield break;
        }

        yield return StartCoroutine(CKakaoManager.Instance.KakaoLogout());
        if (CKakaoManager.Instance.m_bOnKakaoError)
        {
            CLobbyManager.THIS.IOkPanel.Title = "에러";
            CLobbyManager.THIS.IOkPanel.Message = string.Format("로그아웃에 실패했습니다. ({0})", CKakaoManager.Instance.m_iKakaoErrorCode);
            CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
        }
        else
        {
            CServerKiiLogin.Instance.IsLogined = false;

            KiiCorp.Cloud.Storage.KiiUser.LogOut();

            Application.LoadLevel(0);
        }
    }

    public void OnLeaveGameButton()
    {
        StartCoroutine(CoLeaveGameButton());
    }

    /// <summary>
    /// After confirmation, the Kakao account is unregistered first. Only when that completes is the
    /// Kii user deleted. Delete reports through a callback, so this coroutine ends without waiting
    /// for it. The callback reloads scene 0 on success and quits the app on failure.
    /// </summary>
    private IEnumerator CoLeaveGameButton()
    {
        CLobbyManager.THIS.IYesNoPanel.Title = "경고";
        CLobbyManager.THIS.IYesNoPanel.Message = "탈퇴할 경우\n모든 게임 데이터가 삭제됩니다.\n정말 탈퇴하시겠어요?";
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel(CLobbyManager.THIS.IYesNoPanel));
        CLobbyManager.THIS.RefreshShowPanel();
        if (!CLobbyManager.THIS.IYesNoPanel.Result)
        {
            yield break;
        }

        yield return StartCoroutine(CKakaoManager.Instance.KakaoUnregister());
        if (CKakaoManager.Instance.m_bUnregisterComplete)
        {
            KiiCorp.Cloud.Storage.KiiUser.CurrentUser.Delete(delegate (System.Exception e)
            {
                if (e == null)
                {
                    Debug.Log("CoLeaveGameButton : KiiCorp.Cloud.Storage.KiiUser.CurrentUser.Delete : OK");
                    CServerKiiLogin.Instance.IsLogined = false;
                    Application.LoadLevel(0);
                }
                else
                {
                    Debug.Log("[ERR] CoLeaveGameButton : KiiCorp.Cloud.Storage.KiiUser.CurrentUser.Delete : Failed");
                    Application.Quit();
                }
            }
            );
        }
        else
        {
            CLobbyManager.THIS.IOkPanel.Title = "에러";
            // The message shows the Kakao error code.
            CLobbyManager.THIS.IOkPanel.Message = string.Format("탈퇴에 실패했습니다. ({0})", CKakaoManager.Instance.m_iKakaoErrorCode);
            CLobbyManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
            CLobbyManager.THIS.RefreshShowPanel();
        }
    }

    /// <summary>
    /// Copies whatever the member number label holds, which is the Kakao user id once
    /// KaKaoLogOutButtonShow has filled it.
    /// </summary>
    public void CopyKakaoIdToClipboard()
    {
        GUIUtility.systemCopyBuffer = MemberNumber;

    }

    public void OnSupportCenter()
    {
        StartCoroutine(CoSupportCenter());
    }

    /// <summary>
    /// Shows contact text in the OK panel and restores the panel state when it closes.
    /// </summary>
    private IEnumerator CoSupportCenter()
    {
        CLobbyManager.THIS.IOkPanel.Title = "문의하기";
        CLobbyManager.THIS.IOkPanel.Message = "support@vellaren.com";
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
        CLobbyManager.THIS.RefreshShowPanel();
    }

    public void OnCoupon()
    {
        StartCoroutine(CoCoupon());
    }

    /// <summary>
    /// Shows the coupon panel in front and polls once per frame until it clears its OnShow. Result
    /// and CouponNumber are read before the panel is hidden.
    /// </summary>
    private IEnumerator CoCoupon()
    {
        if (m_bOnCoupon)
        {
            yield break;
        }

        m_bOnCoupon = true;
        CLobbyManager.THIS.MenuMode = true;
        CLobbyManager.THIS.ICouponPanel.OnShow = true;
        CLobbyManager.THIS.ICouponPanel.gameObject.SetActive(true);
        NGUITools.BringForward(CLobbyManager.THIS.ICouponPanel.gameObject);
        while (CLobbyManager.THIS.ICouponPanel.OnShow)
        {
            yield return null;
        }

        bool bResult = CLobbyManager.THIS.ICouponPanel.Result;
        string strCoupon = CLobbyManager.THIS.ICouponPanel.CouponNumber;

        CLobbyManager.THIS.ICouponPanel.gameObject.SetActive(false);
        CLobbyManager.THIS.RefreshShowPanel();

        if (bResult)
        {
            Debug.Log("CoCoupon=" + strCoupon);
            // Only codes longer than 4 characters go to the server. For example, "1234" has length
            // 4 and gets the invalid-number message with no server call.
            if (4 < strCoupon.Length)
            {
                // The result is reset before the request, so only a value set by this call can
                // count as success.
                CServerManager.Instance.CheckCouponResult = false;
                yield return StartCoroutine(CServerManager.Instance.CoCheckCoupon(strCoupon));
                if (CServerManager.Instance.CheckCouponResult)
                {
                    CLobbyManager.THIS.IOkPanel.Title = "쿠폰 사용";
                    CLobbyManager.THIS.IOkPanel.Message = "선물이 지급되었습니다.";
                    CLobbyManager.THIS.MenuMode = true;
                    yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                    CLobbyManager.THIS.RefreshShowPanel();
                    // User info is reloaded after the dialog so the granted gift shows in the
                    // lobby.
                    CLobbyManager.THIS.UpdateUserInfo();
                }
                else
                {
                    // The server error is matched by substring, "used" first and then "not found".
                    // Error text matching neither ends the flow with no message.
                    if (CServerManager.Instance.CheckCouponError.Contains("used"))
                    {
                        CLobbyManager.THIS.IOkPanel.Title = "쿠폰 에러";
                        CLobbyManager.THIS.IOkPanel.Message = "이미 쿠폰을 사용하셨습니다.";
                        CLobbyManager.THIS.MenuMode = true;
                        yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                        CLobbyManager.THIS.RefreshShowPanel();
                    }
                    else if (CServerManager.Instance.CheckCouponError.Contains("not found"))
                    {
                        CLobbyManager.THIS.IOkPanel.Title = "쿠폰 에러";
                        CLobbyManager.THIS.IOkPanel.Message = "잘못되었거나 만료된 쿠폰입니다.";
                        CLobbyManager.THIS.MenuMode = true;
                        yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                        CLobbyManager.THIS.RefreshShowPanel();
                    }
                }
            }
            else
            {
                CLobbyManager.THIS.IOkPanel.Title = "에러";
                CLobbyManager.THIS.IOkPanel.Message = "잘못된 쿠폰번호입니다.";
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                CLobbyManager.THIS.RefreshShowPanel();
            }
        }

        // Every path past the re-entry check arrives here, which re-opens the coupon flow.
        m_bOnCoupon = false;
    }
}
