/*
 * Shows a random localized tip and fades an overlay out, then chooses the next scene from
 * CConfigEx.Instance.GameStatusNext and loads it asynchronously. For a level, the server must
 * first accept the start. A failure shows an OK panel or a network error panel, each created under
 * the UI root on first use, and its outcome rewrites the status and loops until one load is
 * started.
 */
using UnityEngine;
using System.Collections;


public class CLoadingManager : MonoBehaviour {
	
	GameObject	m_UIRoot;

	GameObject	m_FadeInOut;

	UILabel					m_lbTip;


	public	GameObject	m_NetworkErrorPanel;
	private CNetworkErrorPanel	m_CNetworkErrorPanel;
	
	/// <summary>
	/// Instantiates the prefab under the UI root on first access and caches the component, so later
	/// reads reuse one panel; Awake must have set m_UIRoot first.
	/// </summary>
	private	CNetworkErrorPanel	INetworkErrorPanel
	{
		get
		{
			if (null == m_CNetworkErrorPanel)
			{
				GameObject	goNetworkErrorPanel = NGUITools.AddChild (m_UIRoot, m_NetworkErrorPanel);
				m_CNetworkErrorPanel = goNetworkErrorPanel.GetComponent <CNetworkErrorPanel>();
			}
			return m_CNetworkErrorPanel;
		}
	}

	public	GameObject	m_OkPanel;
	private COkPanel	m_COkPanel;
	
	public	COkPanel	IOkPanel
	{
		get
		{
			if (null == m_COkPanel)
			{
				GameObject	goOkPanel = NGUITools.AddChild (m_UIRoot, m_OkPanel);
				m_COkPanel = goOkPanel.GetComponent <COkPanel>();
			}
			return m_COkPanel;
		}
	}


	void Awake ()
	{
		m_UIRoot = GameObject.Find ("UI Root");
		

		m_FadeInOut =m_UIRoot.transform.FindChild ("FadeInOut").gameObject;

		Transform	sysTip = m_UIRoot.transform.FindChild ("Tip");
		m_lbTip = sysTip.FindChild ("Label").GetComponent <UILabel >();

	}
	// Use this for initialization
	void Start () {
		UpdateTip();

		StartCoroutine (CoFadeIn());
		StartCoroutine (CoLoadingWork ());
	}

	void UpdateTip()
	{
		// The int overload excludes the upper bound, so keys run from Tip_0 to Tip_9.
		int nIndex = Random.Range(0, 10);

		string translateKey = "Tip_" + nIndex.ToString ();

		m_lbTip.text = Localization.Get(translateKey);
		
	}

	IEnumerator	CoFadeIn()
	{
		m_FadeInOut.SetActive(true);
		
		UI2DSprite bg = m_FadeInOut.transform.FindChild ("BG").GetComponent <UI2DSprite >();
		float	alpha = 1.0f;
		Color	c = bg.color;
		
		// At 60 fps alpha falls about 0.02 per frame and reaches zero near frame 50. The 100-frame
		// cap can end the loop early at high frame rates, so alpha is then forced to zero.
		for (int i = 0; i < 100 && 0 < alpha; i++)
		{
			alpha -= Time.deltaTime * 1.2f;
			c.a = alpha;
			bg.color = c;
			
			yield return null;
		}
		
		c.a = 0;
		bg.color = c;
		m_FadeInOut.SetActive(false);
		
		// This is set after deactivation, so the overlay reappears at 0.64 alpha if something
		// reactivates it.
		c.a = 0.64f;
		bg.color = c;
	}

	IEnumerator	CoLoadingWork()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		// Each continue re-reads the status after a panel changed it. The break at the bottom
		// leaves once a load coroutine is started, and that load is not awaited.
		while (true)
		{
			Debug.Log (CConfigEx.Instance.GameStatusNext);

			switch (CConfigEx.Instance.GameStatusNext)
			{
				case CConfigEx.eGameStauts.Lobby :
			case CConfigEx.eGameStauts.Lobby_NextLevel :
					
					StartCoroutine(CoNextLoadLevel ("GameLobby"));
					
					break;
					
				case CConfigEx.eGameStauts.Level :
					
					yield return StartCoroutine(CServerManager.Instance.CoStartLevel());
					
					if (! CServerManager.Instance.StartLevelResult)
					{
						// 하트 갯수 부족
						if(CServerManager.Instance.StartLevelError!= null &&CServerManager.Instance.StartLevelError.Contains("Heart Empty") )
						{
							IOkPanel.Title = Localization.Get("HeartEmpty");	
							IOkPanel.Message = "하트가 부족해서\n레벨을 시작할 수 없어요!";
							//OK팝업을 보여준다.
							yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(IOkPanel));
							
							CConfigEx.Instance.GameStatusNext = CConfigEx.eGameStauts.Lobby;
							CConfigEx.Instance.m_bShowNoHeartPanel = true;
							//하트가 없으면 실패창 뜨지 않는다
							
							continue;
						}	
						yield return StartCoroutine(CCoFuncEx.CoShowNetworkErrorPanel(INetworkErrorPanel));
						
						// Reconnecting retries CoStartLevel; otherwise the status becomes Start,
						// which the default case loads as GameStart.
						if (INetworkErrorPanel.ReConnect)
						{
							continue;
						}
						else
						{
							CConfigEx.Instance.GameStatusNext = CConfigEx.eGameStauts.Start;
							continue;
						}
					}
					else
					{

						CAnalyticsManager.LevelStart (CUserInfo.Instance.LevelNo);
						
						StartCoroutine(CoNextLoadLevel("GameLevel"));
					}
					
					break;
					
					
				default :
					StartCoroutine(CoNextLoadLevel("GameStart"));
					break;
			}
			
			break;
		}
	}
	
	public IEnumerator	CoNextLoadLevel (string SceneName)
	{
		AsyncOperation async = Application.LoadLevelAsync (SceneName);
		while (!async.isDone)
		{
			yield return null;
		}
	}
	
	public void	StartLoadingWork()
	{
		StartCoroutine (CoLoadingWork ());
	}


	
}
