/*
 * Runs the start screen: it sets the UI language, logs in and fetches version data, waits for
 * asset bundle downloads while showing progress, fills in user info and then shows the connect
 * button. Several coroutines share the scene's UI objects. CoStartManager runs CoRefreshServer
 * alongside the fade-in. The login button path (CoDoKakao) needs both consent checkmarks, which
 * the YesNo provision panel sets. Once login succeeds, CoReqGameStart loads the lobby scene. Popup
 * panels are created from prefabs under m_UIRoot the first time they are needed. ReqShowPanel
 * slides them in and out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGameStartManager : MonoBehaviour
{
	AudioSource m_AudioSource;
	public GameObject m_GameConnect;
	public GameObject m_CheckButton1_check;
	public GameObject m_CheckButton1;
	public GameObject m_CheckButton2_check;
	public GameObject m_CheckButton2;

	public GameObject m_BG;
	public GameObject m_YesNoPanel_provision;
	CYesNoPanel_Provision m_CYesNoPanel_provision;
	public GameObject m_LoadingBar;
	public GameObject m_LoadingMessage;
	public GameObject m_DataLoadingBar;
	public GameObject m_QuitGamePanel;
	public GameObject m_UIRoot;
	public GameObject m_NetworkErrorPanel;
	public GameObject m_OkPanel;
	public UI2DSprite m_Cart;
	public UI2DSprite m_Hero;
	CQuitGamePanel_GameStart m_CQuitGamePanel;
	CNetworkErrorPanel m_CNetworkErrorPanel;
	COkPanel m_COkPanel;
	public GameObject m_UpdateGamePanel;
	[HideInInspector] 
	public CUpdateGamePanel m_CUpdateGamePanel;

	public UI2DSprite m_FaceInOut;
	public TextAsset m_TextPrivacyPolicy;
	public TextAsset m_TextGameServicePolicy;
	public AudioClip m_acKidFalling;


	/// <summary>
	/// Creates the provision panel from its prefab under m_UIRoot on first access and caches the
	/// component. Unity's overloaded null check also treats a destroyed panel as null, so the panel
	/// is created again after it is destroyed. The other three panel properties below follow the
	/// same pattern.
	/// </summary>
	public CYesNoPanel_Provision IYesNoPanel_provision
	{
		get
		{
			if(null == m_CYesNoPanel_provision)
			{ 
				GameObject go = NGUITools.AddChild(m_UIRoot, m_YesNoPanel_provision);
				m_CYesNoPanel_provision = go.GetComponent<CYesNoPanel_Provision>();
			}
			return m_CYesNoPanel_provision;
		}
	}

	public CQuitGamePanel_GameStart IQuitGamePanel
	{
		get
		{
			if(null == m_CQuitGamePanel)
			{ 
				GameObject go = NGUITools.AddChild(m_UIRoot, m_QuitGamePanel);
				m_CQuitGamePanel = go.GetComponent<CQuitGamePanel_GameStart>();
			}
			return m_CQuitGamePanel;
		}
	}

	public CNetworkErrorPanel INetworkErrorPanel
	{
		get
		{
			if(null == m_CNetworkErrorPanel)
			{ 
				GameObject go = NGUITools.AddChild(m_UIRoot, m_NetworkErrorPanel);
				m_CNetworkErrorPanel = go.GetComponent<CNetworkErrorPanel>();
			}
			return m_CNetworkErrorPanel;
		}
	}

	public COkPanel IOkPanel
	{
		get
		{
			if(null == m_COkPanel)
			{ 
				GameObject go = NGUITools.AddChild(m_UIRoot, m_OkPanel);
				m_COkPanel = go.GetComponent<COkPanel>();
			}
			return m_COkPanel;
		}
	}

	//----------------------------------------------------------------------------------
	private void Awake()
	{
		// Loads the config before any other step of the start-up sequence runs. Traditional
		// Chinese gets "ChineseT". Every other system language falls through to "ChineseS".
		m_AudioSource = GetComponent<AudioSource>();

		CConfigEx.Instance.LoadConfig();

		switch(Application.systemLanguage)
		{
		case SystemLanguage.ChineseTraditional:		// 번체 중국어
			Localization.language = "ChineseT";
			break;
			
		case SystemLanguage.ChineseSimplified:	// 심플한 중국어
			Localization.language = "ChineseS";
			break;
			
		default:
			Localization.language = "ChineseS";
			break;
		}
	}

	//----------------------------------------------------------------------------------
	private void OnEnable()
	{
		UpdateControlPositions();
	}
	//----------------------------------------------------------------------------------
	private void UpdateControlPositions()
	{
		// Scales the background width to the screen's aspect ratio at a fixed height of 1024. For
		// a 1920x1080 screen: 1920 * 1024 / 1080 ≈ 1820.4, which rounds to 1820.
		UIWidget w = m_BG.GetComponent<UIWidget>();
		
		float fWidth = NGUITools.screenSize.x * (1024.0f / NGUITools.screenSize.y);
		w.width = Mathf.RoundToInt(fWidth);
	}

	//----------------------------------------------------------------------------------
	private void Update()
	{
		// The Escape (Android back) key opens the quit panel. That panel is created on the first
		// press.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ReqShowPanel(IQuitGamePanel.gameObject, true);
		}
	}

	//----------------------------------------------------------------------------------
	public void ReqShowPanel(GameObject goPanel, bool bShow)
	{
		// Showing a panel: move it to y=800 above the view, activate it, bring it to the front and
		// ease it down to 0 over 0.3s. Hiding: ease it back up to 800 and deactivate it after
		// 0.33s, which lets the 0.3s tween finish first.
		if(bShow)
		{
			goPanel.transform.localPosition = new Vector3(0.0f, 800.0f, 0.0f);
			goPanel.SetActive(true);
			NGUITools.BringForward(goPanel.gameObject);

			LeanTween.moveLocalY(goPanel.gameObject, 0.0f, 0.3f).setEase( LeanTweenType.easeOutBack );
		}
		else
		{
			LeanTween.moveLocalY(goPanel, 800.0f, 0.3f).setEase( LeanTweenType.easeInBack );
			StartCoroutine(CCoFuncEx.CoSetActive(goPanel, false, 0.33f));
		}
	}
	
	//----------------------------------------------------------------------------------
	private void Start()
	{
		// Starts the server connection before the start-up coroutine, which then logs in and loads
		// data.
		CServerConnect.KiiServerConnect();
		StartCoroutine(CoStartManager());
	}

	//----------------------------------------------------------------------------------
	void InitManager()
	{
		// Hides the connect button and all loading UI so that they appear only when the sequence
		// turns them on.
		CPurchaseManager.Instance.InitManager();

		CKakaoManager.Instance.KakaoInit();
		
		m_GameConnect.SetActive(false);
		m_LoadingBar.SetActive(false);
		m_LoadingMessage.SetActive(false);
		m_DataLoadingBar.SetActive(false);
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator CoStartManager()
	{
		// CoRefreshServer is started without waiting, so the server work and downloads run during
		// the fade-in. The loading bar appears only after the fade-in finishes.
		InitManager();

		StartCoroutine(CoRefreshServer());

		yield return StartCoroutine(CoFadeIn());
		
		m_LoadingBar.SetActive(true);
		m_LoadingMessage.SetActive(true);
	}

	//----------------------------------------------------------------------------------
	int RefreshServerTryCount = 0;
	/// <summary>
	/// RefreshServerTryCount is a field, so it keeps its value across retries within one run. It is
	/// reset to 0 only after a successful pass. The outer loop repeats login, version fetch and
	/// bundle download until the downloads finish with no error. A failed login ends the coroutine
	/// at once. A missing version shows the network error panel and then starts again from login.
	/// </summary>
	private IEnumerator CoRefreshServer()
	{
		Debug.Log("CoRefreshServer : Start");

		while(true)
		{
			CServerKiiLogin.Instance.IsLogined = false;
			yield return StartCoroutine(CServerKiiLogin.Instance.CoLogin());
			if(false == CServerKiiLogin.Instance.IsLogined)
			{
				Debug.Log("Network Error: yield return StartCoroutine(CServerKiiLogin.Instance.CoLogin()) : CoRefreshServer() ");
				yield break;
			}
			
			// 버전정보를 가져온다
			yield return StartCoroutine(CServerManager.Instance.CoRefreshVersion());
			
			if(false == CServerManager.Instance.HasVersion)
			{
				Debug.Log("Network Error: !CServerManager.Instance.HasVersion");
				yield return StartCoroutine(CCoFuncEx.CoShowNetworkErrorPanel(INetworkErrorPanel));
				continue;
			}


			CUserInfo.Instance.HeartMode = 0;	// 0: 시간, 1:하트
			CUserInfo.Instance.EventMode = 0;	// 0: 평상시, 1:이벤트


			//-------------------------------------------
			// AssetBundle 초기화
			StartCoroutine(CAssetBundleManager.Instance.CoInitManager());
			
			
			// 초기화 Progress UI
			m_DataLoadingBar.SetActive(true);
			
			
			// 초기화 및 다운로드중
			bool bRetry = false;
			// CoInitManager is started above without waiting. This loop polls the manager's static
			// state every 0.1s and leaves once no bundle work, downloads or operations remain.
			while(Application.isPlaying)
			{
				// 다운로드 완료되면 빠져나감
				if(false == CAssetBundleManager.IsOnAssetBundleWork &&
				   0 == CAssetBundleManager.m_DownloadingWWWs.Count &&
				   0 == CAssetBundleManager.m_InProgressOperations.Count)
				{
					break;
				}
				
				// 다운로드 에러 발생시 재시도
				if(0 < CAssetBundleManager.m_DownloadingErrors.Count)
				{
					// The first download error retries quietly after 1s. Every later error hides
					// the progress bar, shows the error panel and then retries. Both paths clear
					// IsInitManager and IsInitialized so the next pass starts the bundle manager
					// from scratch.
					if(0 == RefreshServerTryCount)
					{
						RefreshServerTryCount += 1;
						
						yield return new WaitForSeconds(1.0f);
						Debug.Log("Auto Retry : Count=" + RefreshServerTryCount);
						CAssetBundleManager.IsInitManager = false;
						CAssetBundleManager.IsInitialized = false;
						bRetry = true;
						break;
					}
					else
					{
						m_DataLoadingBar.SetActive(false);
						
						CAssetBundleManager.IsInitManager = false;
						CAssetBundleManager.IsInitialized = false;
						
						Debug.Log("Network Error: 0 < CAssetBundleManager.m_DownloadingErrors.Count");
						yield return StartCoroutine(CCoFuncEx.CoShowNetworkErrorPanel(INetworkErrorPanel));
						bRetry = true;
						break;
					}
				}
				
				// Progress UI 표시
				if(0 < CAssetBundleManager.m_DownloadingWWWs.Count)
				{
					// Shows only the first entry of the downloading dictionary. The enumeration
					// order of a Dictionary is not specified.
					Dictionary<string, WWW>.Enumerator enume = CAssetBundleManager.m_DownloadingWWWs.GetEnumerator();
					if(enume.MoveNext())
					{
						string fileName = enume.Current.Key;
						WWW download = enume.Current.Value;
						
						if(null != download)
						{
							m_DataLoadingBar.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0}: {1}", Localization.Get("NowLoading"), fileName);
							m_DataLoadingBar.transform.FindChild("Gauge").GetComponent<UI2DSprite>().fillAmount = download.progress;
						}
					}
				}
				
				yield return new WaitForSeconds(0.1f);
			}

			if(false == bRetry)
			{
				break;
			}
		}
		
		// Reached only after the downloads finish with no error. Clearing the counter makes the
		// next run's first error retry quietly again.
		RefreshServerTryCount = 0;
		
		
		// Progress UI 표시
		m_DataLoadingBar.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Get("GetUserData");
		//-------------------------------------------
		
		
		// 유져정보 세팅
		CUserInfo.Instance.UpdateUserInfo(CServerManager.Instance.gameStartJson);


		Debug.Log("UNITY_ANDROID || UNITY_IOS");

		CUserInfo.Instance.LoginMode = CUserInfo.eLoginMode.Guest;
		
		m_DataLoadingBar.SetActive(false);
		m_LoadingBar.SetActive(false);
		m_LoadingMessage.SetActive(false);
		CUserInfo.Instance.Initialized = true;
		
		if(CUserInfo.eLoginMode.Guest == CUserInfo.Instance.LoginMode)
		{
			m_GameConnect.SetActive(true);
		}
		else
		{
			ReqGameStart();
		}
	}
	
	//----------------------------------------------------------------------------------
	private void OnLoginInfoChanged()
	{
	}


	//----------------------------------------------------------------------------------
	public void ReqGameStart()
	{
		Debug.Log("ReqGameStart");
		StartCoroutine(CoReqGameStart());
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator CoReqGameStart()
	{
		// Hides the connect button so it cannot be pressed twice. Then it waits 0.1s, runs the
		// start animation and loads the "GameLobby" scene.
		m_GameConnect.SetActive(false);

		yield return new WaitForSeconds(0.1f);

		yield return StartCoroutine(CoStartAnimation());
		CLevelManager.Instance.DoLoadLobby(1);
		StartCoroutine(CoNextLoadLevel("GameLobby"));
	}

	//----------------------------------------------------------------------------------
	public IEnumerator CoStartAnimation()
	{
		yield break;
	}

	//----------------------------------------------------------------------------------
	public IEnumerator CoNextLoadLevel(string SceneName)
	{
		// Polls the async load each frame. Color is a struct, so the fade overlay's alpha changes
		// only when the copy is written back to m_FaceInOut.color.
		m_LoadingBar.SetActive(true);
		m_LoadingMessage.SetActive(true);
		m_GameConnect.SetActive(false);
		
		AsyncOperation async = Application.LoadLevelAsync(SceneName);

		Color c = m_FaceInOut.color;
		
		while(!async.isDone)
		{
			yield return null;
		}
		c.a = 1.0f;
		m_FaceInOut.color = c;
	}

	#region FadeIn
	/// <summary>
	/// Lowers the overlay alpha from 1 by 1.2 per second, for at most 100 frames, then forces it to
	/// 0. At 60fps each step is about 0.02, so the fade ends after about 50 frames. At a very high
	/// frame rate the 100-frame cap can be reached first, and the alpha then jumps to 0.
	/// </summary>
	private IEnumerator CoFadeIn()
	{
		//--------------------------------------
		// Front Color
		float alpha = 1.0f;
		Color c = m_FaceInOut.color;
		int iCount = 0;
		while(iCount < 100)
		{
			if(alpha <= 0)
				break;

			alpha -= Time.deltaTime * 1.2f;
			
			c.a = alpha;
			m_FaceInOut.color = c;
			
			yield return null;
			iCount++;
		}
		
		c.a = 0.0f;
		m_FaceInOut.color = c;
	}
	#endregion
	
	//----------------------------------------------------------------------------------
	void ShowNetworkErrorPanel()
	{
		if(false == CServerUserInfo.Instance.DoUpdateResult)
		{
			Debug.Log("Start Error");
			CServerManager.Instance.ServerErrorPanelShow();	
		}
	}



	//----------------------------------------------------------------------------------
	public void DoKakaoButton()
	{
		StartCoroutine(CoDoKakao());
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator CoDoKakao()
	{
		// Login proceeds only when both consent checkmarks are active. Otherwise the OK panel
		// shows a notice and the coroutine ends.
		if( !m_CheckButton1_check.activeSelf || !m_CheckButton2_check.activeSelf )
		{
			IOkPanel.Title = "약관 동의";
			IOkPanel.Message = "게임 이용 약관과 개인정보 수집, 이용에 동의해주세요!";
			yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(IOkPanel));
			yield break;
		}
		
		m_CheckButton1.SetActive(false);
		m_CheckButton2.SetActive(false);
		m_GameConnect.SetActive(false);
		m_LoadingMessage.SetActive(true);
		m_LoadingBar.SetActive(true);
		CUserInfo.Instance.LoginMode = CUserInfo.eLoginMode.Guest;

		
		CKakaoManager.Instance.m_bOnLocalUserComplete = false;
		CKakaoManager.Instance.KakaoLogin();
		
		int iTryCount = 0;
		// Polls every 0.25s. The post-increment test first passes when the old count is 101, after
		// about 25s, and then sets the error flags and timeout message. The loop exits on the next
		// check.
		while( !CKakaoManager.Instance.m_bOnLocalUserComplete && !CKakaoManager.Instance.m_bOnKakaoError )
		{
			// 25초 뒤에 카카오 처리 못받았으면 전송시간 초과 처리..
			if( 100 < iTryCount++ )
			{
				CKakaoManager.Instance.m_bOnKakaoError = true;
				CKakaoManager.Instance.m_iKakaoErrorCode = -1;
				CKakaoManager.Instance.m_strKakaoErrorMessage = "전송 시간 초과";
			}
			
			yield return new WaitForSeconds(0.25f);
		}
		
		
		// 친구정보를 받는다.
		if( CKakaoManager.Instance.m_bOnLocalUserComplete )
		{
			CFriendManager.m_bFriendsInfoPrepared = false;		
			CKakaoManager.Instance.KakaoFriendInfoGet();
			
			// Waits up to 600 × 0.1s = 60s for friend info. It stops early on success or on either
			// error flag.
			for(int i = 0; i < 600; i++)
			{
				if( CFriendManager.m_bFriendsInfoPrepared || CKakaoManager.Instance.m_bOnKakaoError || CFriendManager.Instance.m_bKiiError )
				{
					break;
				}
				
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		m_LoadingMessage.SetActive(false);
		m_LoadingBar.SetActive(false);
		
		// 로그인을 진행한다.
		if( CUserInfo.Instance.LoginMode == CUserInfo.eLoginMode.Kakao )
		{
			// Starts the lobby load only if the login step changed LoginMode from Guest. Otherwise
			// the checkboxes and connect button come back for another try.
			StartCoroutine(CoReqGameStart());
		}
		else
		{
			m_CheckButton1.SetActive(true);
			m_CheckButton2.SetActive(true);
			m_GameConnect.SetActive(true);
		}
	}
	
	//----------------------------------------------------------------------------------
	public void GameConnectCancel()
	{
		// Sets the login object's time field to 240 and shows the connect button again.
		CServerKiiLogin.Instance.time = 240;
		m_GameConnect.SetActive(true);
	}
	
	//----------------------------------------------------------------------------------
	public void ShowUpdateGamePanel()
	{
		// Each call creates a new instance rather than reusing a cached one. It uses the same
		// slide-in as ReqShowPanel, but over 0.35s.
		GameObject go = NGUITools.AddChild(m_UIRoot, m_UpdateGamePanel);
		go.transform.localPosition = new Vector3(0.0f, 800.0f, 0.0f);
		m_CUpdateGamePanel = go.GetComponent<CUpdateGamePanel>();
		NGUITools.BringForward(go);
		LeanTween.moveLocalY(go, 0.0f, 0.35f).setEase( LeanTweenType.easeOutBack );
	}



	//----------------------------------------------------------------------------------
	public void CheckButton1Click_Only()
	{
		// Sets the checkmark directly, without the consent panel that CheckButton1Click shows.
		m_CheckButton1_check.SetActive(true);
	}


	//----------------------------------------------------------------------------------
	public void CheckButton1Click()
	{
		StartCoroutine(CoCheckButton1Click());
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator CoCheckButton1Click()
	{
		// The panel's Result sets or clears checkmark 1. Refresh is called after the panel closes.
		// CoCheckButton2Click also calls it before showing, so both consent dialogs reuse the
		// single cached panel.
		IYesNoPanel_provision.Title = "게임 약관 동의";
		IYesNoPanel_provision.Message = m_TextGameServicePolicy.text;
		yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel_Provision(IYesNoPanel_provision));
		
		if( IYesNoPanel_provision.Result )
		{
			m_CheckButton1_check.SetActive(true);
		}
		else
		{
			m_CheckButton1_check.SetActive(false);
		}
		IYesNoPanel_provision.Refresh();
	}

	//----------------------------------------------------------------------------------
	public void CheckButton2Click_Only()
	{
		m_CheckButton2_check.SetActive(true);
	}

	//----------------------------------------------------------------------------------
	public void CheckButton2Click()
	{
		StartCoroutine(CoCheckButton2Click());
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator CoCheckButton2Click()
	{
		IYesNoPanel_provision.Refresh();
		
		IYesNoPanel_provision.Title = "개인정보 이용동의";
		IYesNoPanel_provision.Message = m_TextPrivacyPolicy.text;
		yield return StartCoroutine(CCoFuncEx.CoShowYesNoPanel_Provision(IYesNoPanel_provision));
		
		if( IYesNoPanel_provision.Result )
		{
			m_CheckButton2_check.SetActive(true);
		}
		else
		{
			m_CheckButton2_check.SetActive(false);
		}
		IYesNoPanel_provision.Refresh();
	}
}
