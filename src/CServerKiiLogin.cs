/*
 * Logs the player into the Kii cloud backend through a singleton component whose coroutines poll
 * shared flags. LoginAccess starts CoLogin, which first waits for the server connection. It then
 * either logs in with the KakaoLocalUser ID or falls back to a guest token kept in PlayerPrefs.
 * When no usable guest token exists, a pseudo user is created through CServerCall, its access
 * token is stored, and guest login runs again. Callers learn the outcome by reading IsLogined,
 * while IsOnLoginAccess keeps attempts from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using KiiCorp.Cloud.Core;
using SampleClassLibrary;
using System;
using System.Text;
using System.Security.Cryptography;

public class CServerKiiLogin : MonoBehaviour
{
    /////////////////////// Kii ///////////////////////
    private CGameStartManager m_gsm;

    /// <summary>
    /// Set true only by a successful login callback or by an already existing current user.
    /// </summary>
    public  bool IsLogined = false;
    /// <summary>
    /// True while a CoLogin run is in progress, and cleared when it ends or the connection wait
    /// fails.
    /// </summary>
    public  bool IsOnLoginAccess = false;
    public  bool isLoginCall = false;
    private object myInfo;
    private object friendInfo;

    /// <summary>
    /// Counts 0.1 s ticks across both waits in CoGuestCreate, so they share one budget of 300 ticks
    /// (about 30 s); CoLogin resets it before guest login.
    /// </summary>
    public int   time = 0;

    private GameObject loadingMessage;
    private GameObject loadingBar;

    private string strFriendInfo;


    private static CServerKiiLogin m_Instance = null;
    public static CServerKiiLogin Instance
    {
        get
        {
            // Creates the host object on first access, keeps it across scene loads, and requests a
            // server connection once if none was requested.
            if (null == m_Instance)
            {
                GameObject gameObj = new GameObject();
                m_Instance = gameObj.AddComponent<CServerKiiLogin>();
                gameObj.name = "(singleton) " + typeof(CServerKiiLogin).ToString();

                DontDestroyOnLoad(gameObj);

                if(false == CServerConnect.IsKiiConnectCall)
                    CServerConnect.KiiServerConnect();
            }

            return m_Instance;
        }
    }

    private CServerKiiLogin()
    {
        if (m_Instance != null)
        {
            return;
        }

        m_Instance = this;
    }

    /// <summary>
    /// 수동 로그인 함수 | 접근 시도문
    /// </summary>
    public bool LoginAccess()
    {
        // While a login is running, this returns the current flag instead of starting a second
        // coroutine.
        if (IsOnLoginAccess)
        {
            return IsLogined;
        }

        IsOnLoginAccess = true;
        isLoginCall = true;
        IsLogined = false;

        // The coroutine runs asynchronously, so the value returned below is the false just set;
        // the result must be read later from IsLogined.
        StartCoroutine(CoLogin());

        return IsLogined;
    }

    /// <summary>
    /// 서버 접속 루틴
    /// </summary>
    public IEnumerator CoLogin()
    {
        Debug.Log("CServerKiiLogin : CoLogin");

        if (false == CServerConnect.IsKiiConnected())
        {
            CServerConnect.KiiServerConnect();

            // Polls up to 100 times at 0.1 s, about 10 seconds.
            for (int i = 0; i < 100 && false == CServerConnect.IsKiiConnected(); i++)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (false == CServerConnect.IsKiiConnected())
            {
                Debug.Log("[ERR] CServerKiiLogin : CoLogin : !CServerConnect.IsKiiConnected()");
                IsOnLoginAccess = false;
                yield break;
            }
        }

        // An existing session counts as logged in without another server request.
        if (null != KiiUser.CurrentUser)
        {
            Debug.Log("CServerKiiLogin : CoLogin : null != KiiUser.CurrentUser");
            IsLogined = true;
            yield break;
        }

        if (true == KakaoNativeExtension.hasValidTokenCache())
        {
            // Started without waiting, unlike the guest path, so only the polling loop below
            // bounds it.
            StartCoroutine(KiiLoginKakaoID());
        }
        else
        {
            time = 0;
            yield return StartCoroutine(GuestLogin());
        }

        // Waits up to 300 × 0.1 s (about 30 s) for a callback to set IsLogined before releasing
        // the in-progress guard.
        for (int i = 0; i < 300 && false == IsLogined; i++)
        {
            yield return new WaitForSeconds(0.1f);
        }

        IsOnLoginAccess = false;

    } //CoLogin end

    private IEnumerator GuestLogin()
    {
        //이전에 사용 했었는지 확인을 위한 변수.
        string uuid;

        uuid = PlayerPrefs.GetString("UUID");
        Debug.Log("UUID : " + uuid.ToString());

        // A stored token shorter than 2 characters means no guest account yet; CoGuestCreate
        // creates one and then calls back into GuestLogin.
        if (null == uuid || 2 > uuid.Length)
        {
            StartCoroutine(CoGuestCreate());

            yield break;
        }

        //로그인.
        KiiUser.LoginWithToken(uuid,
           (KiiUser user, Exception e) =>
           {
               if (null != e)
               {
                   Debug.Log("GuestLogin : Error=" + e.ToString());

                   // A rejected token leads to a new guest account, whose token overwrites the
                   // stored one.
                   StartCoroutine(CoGuestCreate());
               }
               else
               {
                   CUserInfo.Instance.UserId = KiiUser.CurrentUser.ID;

                   Debug.Log("Kii UserID : " + CUserInfo.Instance.UserId);
                   Debug.Log("Kii Displayname : " + KiiUser.CurrentUser.Displayname);

                   IsLogined = true;
               }
           });
    }
    public IEnumerator CoGuestCreate()
    {
        // Waits for any other CServerCall request to finish, and gives up if it is still busy when
        // the shared budget runs out.
        for (int i = time; i < 300; i++)
        {
            if (false == CServerCall.Instance.IsOnServerCall)
                break;

            yield return new WaitForSeconds(0.1f);

            time++;
        }

        if (true == CServerCall.Instance.IsOnServerCall)
            yield break;

        // Success is signalled by m_ServerConnected, and the response is then read from
        // CServerCall.returned.
        CServerCall.Instance.Call("PseudoUser", null);

        for (int i = time; i < 300 && false == CServerCall.Instance.m_ServerConnected; i++)
        {
            yield return new WaitForSeconds(0.1f);

            time++;
        }

        if (false == CServerCall.Instance.m_ServerConnected)
            yield break;

        // Stores the access token so later launches log in as the same guest.
        PlayerPrefs.SetString("UUID", CServerCall.returned.GetString("accessToken"));

        PlayerPrefs.Save();

        string uuid = PlayerPrefs.GetString("UUID");
        Debug.Log("uuid : " + uuid);

        Debug.Log("Guest Create");

        StartCoroutine(GuestLogin());
    }

    //카카오 계정으로의 Kii 로그인
    public IEnumerator KiiLoginKakaoID()
    {
        Debug.Log("KiiLoginKakaoID");

        CKakaoManager.Instance.KakaoUserInfoGet();

        int iTryCount = 0;
        // Polls every 0.25 s, and after about 100 tries (roughly 25 s) records a timeout error,
        // which ends the loop on the next check.
        while (false == CKakaoManager.Instance.m_bOnLocalUserComplete && false == CKakaoManager.Instance.m_bOnKakaoError)
        {
            if (100 < iTryCount++)
            {
                CKakaoManager.Instance.m_bOnKakaoError = true;
                CKakaoManager.Instance.m_iKakaoErrorCode = -1;
                CKakaoManager.Instance.m_strKakaoErrorMessage = "전송 시간 초과";
            }
            yield return new WaitForSeconds(0.25f);
        }

        if (false == CKakaoManager.Instance.m_bOnLocalUserComplete)
            yield break;

        // The user ID serves as both username and password.
        KiiUser.LogIn(KakaoLocalUser.Instance.userId, KakaoLocalUser.Instance.userId,
            (KiiUser user, Exception e) =>
            {
            // Only success sets IsLogined; on failure, CoLogin's wait simply runs out.
            if (null != e)
                {
                }
                else
                {
                    IsLogined = true;
                }
            });
    } //KiiLoginKakaoID end

}
