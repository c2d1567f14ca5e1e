/*
 * Runs the lobby scene. Awake finds the scene's objects under UI Root, loads the lobby data
 * through CLevelManager, builds one floor per entry with its level doors, and places the hero and
 * board at the door of the next level. Start then applies the sound settings, starts a
 * once-a-second heart refresh and opens whatever panel the previous scene asked for through
 * CConfigEx. Panels are made from prefabs on first use by GetPanel and shown or hidden through
 * CPopupManager's stack. Two dictionaries map floor numbers to floors and level numbers to doors.
 * A single tapped pot or chest waits until ReqOnTouch uses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controller of the GameLobby scene, on the object "LobbyManager": builds the tower from the
/// lobby data, walks the hero, keeps the HUD current and opens the lobby's panels.
/// </summary>
public class CLobbyManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; unlike CKakaoManager's singleton, this object is not kept across scene loads.
	/// </summary>
	public static CLobbyManager THIS;

	[System.NonSerialized] public GameObject m_UIRoot;
	[System.NonSerialized] public GameObject m_LobbyBoard;
	[System.NonSerialized] public CHeroLobby m_CHero;
	[System.NonSerialized] public CHeroPointer m_CHeroPointer;
	[System.NonSerialized] public CLobbyMenu m_CLobbyMenu;
	CHudPanelLobby m_CHudPanelLobby;
	CMiniMap m_CMiniMap;

	/// <summary>
	/// Floor number to floor, and level number to its door.
	/// </summary>
	public Dictionary<int, CLobbyFloor> m_mapLobbyFloor = new Dictionary<int, CLobbyFloor>();
	/// <summary>
	/// Level number to door, filled by BuildFloors. GetLevelDoor assumes its keys run from 1 to
	/// Count without gaps.
	/// </summary>
	Dictionary<int, CFloorInfo> m_mapFloorInfo = new Dictionary<int, CFloorInfo>();

	// Prefabs
	public GameObject m_LobbyFloor;
	public GameObject m_FloorLevel;
	public GameObject m_LobbyPot;
	public GameObject m_LobbyTreasureBox;
	public GameObject m_InvenLine;
	public GameObject m_InvenSlot;
	public GameObject m_CostumeSlot;

	public Sprite spFriendNull;
	public Sprite spMyPicture;
	public Sprite spBoosterSlotNormal;
	public Sprite spBoosterSlotSelected;
	/// <summary>
	/// Grade backgrounds of a tool, one per rank from rank 1 (ranks run 1 to 5).
	/// </summary>
	public Sprite[] spItemGradeBG = new Sprite[5];

	public AudioSource m_asBGM;
	public AudioSource m_asSoundEffect;
	public AudioClip m_acPotBroken;
	public AudioClip m_acTakeCoin;
	public AudioClip m_acTakeHeart;
	public AudioClip m_acCoinBundle;
	public AudioClip m_acTreasureBoxFind;
	public AudioClip m_acShakeTreasureBox;
	public AudioClip m_acTreasureBoxOpen;
	public AudioClip m_acTakeTreasure;
	public AudioClip m_acToolUpgrade;
	public AudioClip m_acToolUpgrade_Effect;
	public AudioClip m_acToolUpgrade_Success;
	public AudioClip m_acFountain;

	/// <summary>
	/// At most one of these two is non-null: each setter clears the other, and ReqOnTouch clears
	/// both.
	/// </summary>
	CLobbyPot m_SelectedPot;
	CLobbyTreasureBox m_SelectedTreasureBox;

	#region Panels
	// Each panel is made under UI Root from its prefab on first use and reused afterwards.
	T GetPanel<T>(ref T panel, GameObject prefab) where T : Component
	{
		if(null == panel)
		{
			GameObject go = NGUITools.AddChild(m_UIRoot, prefab);
			panel = go.GetComponent<T>();
		}
		return panel;
	}

	public GameObject m_OkPanel;
	COkPanel m_COkPanel;
	public COkPanel IOkPanel { get { return GetPanel(ref m_COkPanel, m_OkPanel); } }

	public GameObject m_YesNoPanel;
	CYesNoPanel m_CYesNoPanel;
	public CYesNoPanel IYesNoPanel { get { return GetPanel(ref m_CYesNoPanel, m_YesNoPanel); } }

	public GameObject m_YesNoPanel_Heart;
	CYesNoPanel m_CYesNoPanel_Heart;
	public CYesNoPanel IYesNoPanel_Heart { get { return GetPanel(ref m_CYesNoPanel_Heart, m_YesNoPanel_Heart); } }

	public GameObject m_BuyNowPanel;
	CBuyNowPanel m_CBuyNowPanel;
	public CBuyNowPanel IBuyNowPanel { get { return GetPanel(ref m_CBuyNowPanel, m_BuyNowPanel); } }

	public GameObject m_ContinuePanel;
	CContinuePanel m_CContinuePanel;
	public CContinuePanel IContinuePanel { get { return GetPanel(ref m_CContinuePanel, m_ContinuePanel); } }

	public GameObject m_LoadingProgress;
	CLoadingProgress m_CLoadingProgress;
	public CLoadingProgress ILoadingProgress { get { return GetPanel(ref m_CLoadingProgress, m_LoadingProgress); } }

	public GameObject m_NetworkErrorPanel;
	CNetworkErrorPanel m_CNetworkErrorPanel;
	public CNetworkErrorPanel INetworkErrorPanel { get { return GetPanel(ref m_CNetworkErrorPanel, m_NetworkErrorPanel); } }

	public GameObject m_QuitGamePanel;
	CQuitGamePanel m_CQuitGamePanel;
	public CQuitGamePanel IQuitGamePanel { get { return GetPanel(ref m_CQuitGamePanel, m_QuitGamePanel); } }

	public GameObject m_CouponPanel;
	CCouponPanel m_CCouponPanel;
	public CCouponPanel ICouponPanel { get { return GetPanel(ref m_CCouponPanel, m_CouponPanel); } }

	public GameObject m_OptionPanel;
	COption_LobbyPanel m_COptionPanel;
	public COption_LobbyPanel IOptionPanel { get { return GetPanel(ref m_COptionPanel, m_OptionPanel); } }

	public GameObject m_NotEnoughGoldPanel;
	CNotEnoughGoldPanel m_CNotEnoughGoldPanel;
	public CNotEnoughGoldPanel INotEnoughGoldPanel { get { return GetPanel(ref m_CNotEnoughGoldPanel, m_NotEnoughGoldPanel); } }

	public GameObject m_NotEnoughDiamondPanel;
	CNotEnoughDiamondPanel m_CNotEnoughDiamondPanel;
	public CNotEnoughDiamondPanel INotEnoughDiamondPanel { get { return GetPanel(ref m_CNotEnoughDiamondPanel, m_NotEnoughDiamondPanel); } }

	public GameObject m_MarketPanel;
	CMarketPanel m_CMarketPanel;
	public CMarketPanel IMarketPanel { get { return GetPanel(ref m_CMarketPanel, m_MarketPanel); } }

	public GameObject m_GoldMarketPanel;
	CGoldMarketPanel m_CGoldMarketPanel;
	public CGoldMarketPanel IGoldMarketPanel { get { return GetPanel(ref m_CGoldMarketPanel, m_GoldMarketPanel); } }

	public GameObject m_DiamondMarketPanel;
	CDiamondMarketPanel m_CDiamondMarketPanel;
	public CDiamondMarketPanel IDiamondMarketPanel { get { return GetPanel(ref m_CDiamondMarketPanel, m_DiamondMarketPanel); } }

	public GameObject m_TreasureBoxMarketPanel;
	CTreasureBoxMarketPanel m_CTreasureBoxMarketPanel;
	public CTreasureBoxMarketPanel ITreasureBoxMarketPanel { get { return GetPanel(ref m_CTreasureBoxMarketPanel, m_TreasureBoxMarketPanel); } }

	public GameObject m_BoosterMarketPanel;
	[System.NonSerialized] public CBoosterMarketPanel m_CBoosterMarketPanel;
	public CBoosterMarketPanel IBoosterMarketPanel { get { return GetPanel(ref m_CBoosterMarketPanel, m_BoosterMarketPanel); } }

	public GameObject m_CostumeMarketPanel;
	CCostumeMarketPanel m_CCostumeMarketPanel;
	public CCostumeMarketPanel ICostumeMarketPanel { get { return GetPanel(ref m_CCostumeMarketPanel, m_CostumeMarketPanel); } }

	public GameObject m_BuyHeartPanel;
	[System.NonSerialized] public CBuyHeartPanel m_CBuyHeartPanel;
	public CBuyHeartPanel IBuyHeartPanel { get { return GetPanel(ref m_CBuyHeartPanel, m_BuyHeartPanel); } }

	public GameObject m_BuyHeartAlarmPanel;
	CBuyHeartAlarmPanel m_CBuyHeartAlarmPanel;
	public CBuyHeartAlarmPanel IBuyHeartAlarmPanel { get { return GetPanel(ref m_CBuyHeartAlarmPanel, m_BuyHeartAlarmPanel); } }

	public GameObject m_RequestHeartPanel;
	CRequestHeartPanel m_CRequestHeartPanel;
	public CRequestHeartPanel IRequestHeartPanel { get { return GetPanel(ref m_CRequestHeartPanel, m_RequestHeartPanel); } }

	public GameObject m_ResultAddHeartPanel;
	CResultAddHeartPanel m_CResultAddHeartPanel;
	public CResultAddHeartPanel IResultAddHeartPanel { get { return GetPanel(ref m_CResultAddHeartPanel, m_ResultAddHeartPanel); } }

	public GameObject m_ResultBuyGoldPanel;
	CResultBuyGoldPanel m_CResultBuyGoldPanel;
	public CResultBuyGoldPanel IResultBuyGoldPanel { get { return GetPanel(ref m_CResultBuyGoldPanel, m_ResultBuyGoldPanel); } }

	public GameObject m_ResultBuyDiamondPanel;
	CResultBuyDiamondPanel m_CResultBuyDiamondPanel;
	public CResultBuyDiamondPanel IResultBuyDiamondPanel { get { return GetPanel(ref m_CResultBuyDiamondPanel, m_ResultBuyDiamondPanel); } }

	public GameObject m_ResultBuyTreasureBoxPanel;
	CResultBuyTreasureBoxPanel m_CResultBuyTreasureBoxPanel;
	public CResultBuyTreasureBoxPanel IResultBuyTreasureBoxPanel { get { return GetPanel(ref m_CResultBuyTreasureBoxPanel, m_ResultBuyTreasureBoxPanel); } }

	public GameObject m_OpenTreasurePanel;
	COpenTreasurePanel m_COpenTreasurePanel;
	public COpenTreasurePanel IOpenTreasurePanel { get { return GetPanel(ref m_COpenTreasurePanel, m_OpenTreasurePanel); } }

	public GameObject m_OpenOldTreasurePanel;
	COpenTreasurePanel m_COpenOldTreasurePanel;
	public COpenTreasurePanel IOpenOldTreasurePanel { get { return GetPanel(ref m_COpenOldTreasurePanel, m_OpenOldTreasurePanel); } }

	public GameObject m_OpenTreasureQuestionPanel;
	COpenTreasureQuestionPanel m_COpenTreasureQuestionPanel;
	public COpenTreasureQuestionPanel IOpenTreasureQuestionPanel { get { return GetPanel(ref m_COpenTreasureQuestionPanel, m_OpenTreasureQuestionPanel); } }

	public GameObject m_FindTreasurePanel;
	CFindTreasurePanel m_CFindTreasurePanel;
	public CFindTreasurePanel IFindTreasurePanel { get { return GetPanel(ref m_CFindTreasurePanel, m_FindTreasurePanel); } }

	public GameObject m_InventoryPanel;
	[System.NonSerialized] public CInventoryPanel m_CInventoryPanel;
	public CInventoryPanel IInventoryPanel { get { return GetPanel(ref m_CInventoryPanel, m_InventoryPanel); } }

	public GameObject m_ToolInfoPanel;
	CToolInfoPanel m_CToolInfoPanel;
	public CToolInfoPanel IToolInfoPanel { get { return GetPanel(ref m_CToolInfoPanel, m_ToolInfoPanel); } }

	public GameObject m_ToolSelectPanel;
	CToolSelectPanel m_CToolSelectPanel;
	public CToolSelectPanel IToolSelectPanel { get { return GetPanel(ref m_CToolSelectPanel, m_ToolSelectPanel); } }

	public GameObject m_SlotSelectPanel;
	CSlotSelectPanel m_CSlotSelectPanel;
	public CSlotSelectPanel ISlotSelectPanel { get { return GetPanel(ref m_CSlotSelectPanel, m_SlotSelectPanel); } }

	public GameObject m_UpgradePanel;
	CUpgradePanel m_CUpgradePanel;
	public CUpgradePanel IUpgradePanel { get { return GetPanel(ref m_CUpgradePanel, m_UpgradePanel); } }

	public GameObject m_OpenSlotQuestionPanel;
	COpenSlotQuestionPanel m_COpenSlotQuestionPanel;
	public COpenSlotQuestionPanel IOpenSlotQuestionPanel { get { return GetPanel(ref m_COpenSlotQuestionPanel, m_OpenSlotQuestionPanel); } }

	public GameObject m_OpenLevelPanel;
	[System.NonSerialized] public COpenLevelPanel m_COpenLevelPanel;
	public COpenLevelPanel IOpenLevelPanel { get { return GetPanel(ref m_COpenLevelPanel, m_OpenLevelPanel); } }

	public GameObject m_FriendToolSelectPanel;
	CFriendToolSelectPanel m_CFriendToolSelectPanel;
	public CFriendToolSelectPanel IFriendToolSelectPanel { get { return GetPanel(ref m_CFriendToolSelectPanel, m_FriendToolSelectPanel); } }

	public GameObject m_MessagePanel;
	CMessagePanel m_CMessagePanel;
	public CMessagePanel IMessagePanel { get { return GetPanel(ref m_CMessagePanel, m_MessagePanel); } }

	public GameObject m_InviteFriendsPanel;
	CInviteFriendsPanel m_CInviteFriendsPanel;
	public CInviteFriendsPanel IInviteFriendsPanel { get { return GetPanel(ref m_CInviteFriendsPanel, m_InviteFriendsPanel); } }

	public GameObject m_InviteBestFriendsPanel;
	CInviteBestFriendPanel m_CInviteBestFriendsPanel;
	public CInviteBestFriendPanel IInviteBestFriendsPanel { get { return GetPanel(ref m_CInviteBestFriendsPanel, m_InviteBestFriendsPanel); } }

	public GameObject m_ResultFriendInvitePanel;
	CResultFriendInvitePanel m_CResultFriendInvitePanel;
	public CResultFriendInvitePanel IResultFriendInvitePanel { get { return GetPanel(ref m_CResultFriendInvitePanel, m_ResultFriendInvitePanel); } }

	public GameObject m_ResultFriendInvitePanel_kakao;
	CResultFriendInvitePanel_kakao m_CResultFriendInvitePanel_kakao;
	public CResultFriendInvitePanel_kakao IResultFriendInvitePanel_kakao { get { return GetPanel(ref m_CResultFriendInvitePanel_kakao, m_ResultFriendInvitePanel_kakao); } }

	public GameObject m_CompleteHeartSendPanel;
	CCompleteHeartSendPanel m_CCompleteHeartSendPanel;
	public CCompleteHeartSendPanel ICompleteHeartSendPanel { get { return GetPanel(ref m_CCompleteHeartSendPanel, m_CompleteHeartSendPanel); } }

	public GameObject m_CompleteInvitePanel;
	CCompleteInvitePanel m_CCompleteInvitePanel;
	public CCompleteInvitePanel ICompleteInvitePanel { get { return GetPanel(ref m_CCompleteInvitePanel, m_CompleteInvitePanel); } }

	public GameObject m_TreasureSendFriendPanel;
	CTreasureSendFriendPanel m_CTreasureSendFriendPanel;
	public CTreasureSendFriendPanel ITreasureSendFriendPanel { get { return GetPanel(ref m_CTreasureSendFriendPanel, m_TreasureSendFriendPanel); } }
	#endregion

	//----------------------------------------------------------------------------------
	void Awake()
	{
		THIS = this;
		// Panels of an earlier scene are gone with it.
		CPopupManager.ClearAll();

		// Looked up by name, so the scene must hold objects with exactly these names and
		// components. A missing one leaves a null that the next line throws on.
		m_UIRoot = GameObject.Find("UI Root");
		m_CLobbyMenu = GameObject.Find("LobbyMenu").GetComponent<CLobbyMenu>();
		m_CHudPanelLobby = m_UIRoot.transform.FindChild("HudPanelLobby").GetComponent<CHudPanelLobby>();
		m_CMiniMap = m_UIRoot.transform.FindChild("MiniMap").GetComponent<CMiniMap>();
		m_LobbyBoard = m_UIRoot.transform.FindChild("LobbyBoard").gameObject;
		m_CHero = m_LobbyBoard.transform.FindChild("Hero").GetComponent<CHeroLobby>();
		m_CHeroPointer = m_LobbyBoard.transform.FindChild("HeroPointer").GetComponent<CHeroPointer>();

		// The lobby must be loaded before BuildFloors reads CLevelManager.Instance.m_LobbyData,
		// and the doors must exist before GetLevelDoor looks one up below.
		CLevelManager.Instance.DoLoadLobby(1);
		BuildFloors(CLevelManager.Instance.m_LobbyData);

		// The hero starts at the door of the next level to play.
		CFloorInfo door = GetLevelDoor(CUserInfo.Instance.LastCompleteLevelNo + 1);
		// The hero takes the door's x and its floor's y, e.g. a door at x 120 on a floor at y 640
		// puts the hero at (120, 640, 0).
		m_CHero.SetPosition(new Vector3(door.transform.localPosition.x, door.m_CLobbyFloor.m_fPosY, 0.0f));
		m_CHero.CurrentLobbyFloor = door.m_CLobbyFloor;
		ShowHeroPointer(false);
		ShowFloor(door.m_CLobbyFloor);
	}

	void BuildFloors(CLobbyData lobby)
	{
		for(int i = 0; i < lobby.floors.Count; i++)
		{
			// Each floor is also given the data of the floor above it; the top floor gets null.
			CLobbyData.CFloor upper = (i + 1 < lobby.floors.Count) ? lobby.floors[i + 1] : null;

			CLobbyFloor floor = NGUITools.AddChild(m_LobbyBoard, m_LobbyFloor).GetComponent<CLobbyFloor>();
			floor.Init(lobby.floors[i], upper);
			// Add throws on a repeated floor number, as the Add below does on a repeated level
			// number, so the lobby data must not repeat either.
			m_mapLobbyFloor.Add(floor.FloorNo, floor);

			foreach(CFloorInfo door in floor.GetComponentsInChildren<CFloorInfo>())
			{
				m_mapFloorInfo.Add(door.LevelNo, door);
			}
		}
	}

	/// <summary>
	/// Door of a level; numbers outside the tower give its first or last door.
	/// </summary>
	CFloorInfo GetLevelDoor(int iLevelNo)
	{
		// Clamp keeps the key within 1..Count, e.g. with 40 doors level 41 maps to door 40 and
		// level 0 to door 1. A map with no doors still throws on the lookup.
		return m_mapFloorInfo[Mathf.Clamp(iLevelNo, 1, m_mapFloorInfo.Count)];
	}

	/// <summary>
	/// Scrolls the board so that the floor is at the middle of the screen.
	/// </summary>
	void ShowFloor(CLobbyFloor floor)
	{
		// Moving the board by the floor's negated y brings that floor to the board's origin, e.g.
		// a floor at y 640 puts the board at y -640.
		m_LobbyBoard.transform.localPosition = new Vector3(0.0f, -floor.m_fPosY, 0.0f);
	}

	void Start()
	{
		// These setters act at once: BGM starts or stops the music source, and SoundEffect mutes
		// or unmutes the effect source.
		BGM = CConfigEx.Instance.BGM;
		SoundEffect = CConfigEx.Instance.SoundEffect;

		m_CMiniMap.InitMiniMap();
		UpdateUserInfo();
		// Runs for the life of this object; Unity stops it when the lobby object is destroyed.
		StartCoroutine(CoUpdateHeart());

		// Back from the loading scene: no heart to start the level, or on to the next level.
		if(CConfigEx.Instance.m_bShowNoHeartPanel)
		{
			CConfigEx.Instance.m_bShowNoHeartPanel = false;
			// The wait is copied in before the panel is shown; CoUpdateHeart then keeps it current
			// every second.
			IBuyHeartAlarmPanel.HeartWaitingTime = CUserInfo.Instance.HeartWaitingTime;
			ReqShowPanel(IBuyHeartAlarmPanel.gameObject, true);
		}
		else if(CConfigEx.eGameStauts.Lobby_NextLevel == CConfigEx.Instance.GameStatusNext
			&& CLevelManager.Instance.IsLevelAvailable(1, CUserInfo.Instance.LevelNo))
		{
			// Opens only when the previous scene set Lobby_NextLevel and CLevelManager reports the
			// player's current level as available.
			ShowOpenLevelPanel(true);
		}
		// Reset after the checks, so a later return to the lobby opens no panel unless a scene
		// sets the status again.
		CConfigEx.Instance.GameStatusNext = CConfigEx.eGameStauts.Lobby;
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Requested on every Escape press, whatever panel is already open.
			ReqShowPanel(IQuitGamePanel.gameObject, true);
		}
	}

	/// <summary>
	/// Refills hearts by the clock once a second and shows the wait on the HUD.
	/// </summary>
	IEnumerator CoUpdateHeart()
	{
		while(Application.isPlaying)
		{
			// Hearts are refilled first so the HUD update below shows the new count and wait.
			CUserInfo.Instance.UpdateHeartCount();
			UpdateUserInfo();
			// Reads the field, not IBuyHeartAlarmPanel, so the alarm panel is updated only if it
			// already exists and is never created from here.
			if(null != m_CBuyHeartAlarmPanel)
			{
				m_CBuyHeartAlarmPanel.HeartWaitingTime = CUserInfo.Instance.HeartWaitingTime;
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	//----------------------------------------------------------------------------------
	// Panel stack: CPopupManager keeps it.
	public void ReqShowPanel(GameObject goPanel, bool bShow = true, bool bInstant = false)
	{
		// All lobby panels go through this one stack. bInstant is passed on unchanged;
		// StartGameLevel uses it to close a panel just before leaving the scene.
		CPopupManager.ReqShowPanel(goPanel, bShow, bInstant);
	}

	public bool MenuMode
	{
		get { return CPopupManager.MenuMode; }
		set { CPopupManager.MenuMode = value; }
	}

	public void RefreshShowPanel()
	{
		CPopupManager.RefreshShowPanel();
	}

	public void ShowLoadingProgress(bool bShow)
	{
		// Shown and hidden directly, outside the panel stack. BringForward raises it above the
		// panels already open.
		ILoadingProgress.gameObject.SetActive(bShow);
		if(bShow)
		{
			NGUITools.BringForward(ILoadingProgress.gameObject);
		}
	}

	//----------------------------------------------------------------------------------
	/// <summary>
	/// Rank before its exp and the heart maximum before the count, as CHudPanelLobby needs.
	/// </summary>
	public void UpdateUserInfo()
	{
		// Called by Start and by CoUpdateHeart every second, so it only copies values into the
		// HUD.
		m_CHudPanelLobby.UserRank = CUserInfo.Instance.UserRank;
		m_CHudPanelLobby.UserRankExp = CUserInfo.Instance.UserRankExp;
		m_CHudPanelLobby.GoldPoint = CUserInfo.Instance.Gold;
		m_CHudPanelLobby.DiamondPoint = CUserInfo.Instance.Diamond;
		m_CHudPanelLobby.HeartCountMax = CUserInfo.Instance.HeartCountMax;
		m_CHudPanelLobby.HeartCount = CUserInfo.Instance.HeartCount;
		m_CHudPanelLobby.HeartWaitingTime = CUserInfo.Instance.HeartWaitingTime;
	}

	/// <summary>
	/// The lobby's bag button (NGUI).
	/// </summary>
	public void OnInventoryButton()
	{
		// Refreshed before it is shown, so the bag lists the current items even when the panel was
		// made earlier.
		IInventoryPanel.Refresh();
		ReqShowPanel(IInventoryPanel.gameObject, true);
	}

	public void RefreshMenuSlot()
	{
		m_CLobbyMenu.Refresh();
	}

	public void SetItemGradeBG(UI2DSprite spBG, UILabel lbRank, int iRank)
	{
		// The index is clamped to the array, e.g. rank 0 uses the rank-1 background and rank 7 the
		// rank-5 one. The label still shows the rank as given.
		spBG.sprite2D = spItemGradeBG[Mathf.Clamp(iRank - 1, 0, spItemGradeBG.Length - 1)];
		lbRank.text = iRank.ToString();
	}

	//----------------------------------------------------------------------------------
	public CLobbyFloor GetUpperFloor(CLobbyFloor floor)
	{
		CLobbyFloor upper;
		// TryGetValue leaves null when no floor has that number, so the top floor's upper floor
		// and the bottom floor's lower floor are null.
		m_mapLobbyFloor.TryGetValue(floor.FloorNo + 1, out upper);
		return upper;
	}

	public CLobbyFloor GetLowerFloor(CLobbyFloor floor)
	{
		CLobbyFloor lower;
		m_mapLobbyFloor.TryGetValue(floor.FloorNo - 1, out lower);
		return lower;
	}

	public void ShowHeroPointer(bool bShow)
	{
		m_CHeroPointer.gameObject.SetActive(bShow);
	}

	/// <summary>
	/// The pot or chest last tapped; the hero touches it on arrival.
	/// </summary>
	public CLobbyPot SelectedPot
	{
		// Choosing a pot drops any chosen chest, and SelectedTreasureBox does the reverse.
		set { m_SelectedPot = value; m_SelectedTreasureBox = null; }
	}

	public CLobbyTreasureBox SelectedTreasureBox
	{
		set { m_SelectedTreasureBox = value; m_SelectedPot = null; }
	}

	public void ReqOnTouch()
	{
		// A broken pot stays on the floor; only an unused one gives a reward.
		if(null != m_SelectedPot && !CAdvManager.m_mapBonusInfo[m_SelectedPot.Id].bUsed)
		{
			// The condition above throws if the pot's Id is missing from
			// CAdvManager.m_mapBonusInfo. A used pot does not fall through to the chest branch,
			// since a pot and a chest are never chosen together.
			m_SelectedPot.OnTouchPot();
		}
		else if(null != m_SelectedTreasureBox)
		{
			m_SelectedTreasureBox.OnTouch();
		}
		// Cleared after every arrival, so a later arrival with nothing tapped touches nothing.
		m_SelectedPot = null;
		m_SelectedTreasureBox = null;
	}

	/// <summary>
	/// A tap on a floor the player has not reached yet.
	/// </summary>
	public void OnTouchClosed()
	{
		m_CHero.Cant_Go_There();

		// The title is fixed text, while the message comes from Localization.
		IContinuePanel.Title = "공사 중";
		IContinuePanel.Message = Localization.Get("NewLevelswill");
		ReqShowPanel(IContinuePanel.gameObject, true);
	}

	/// <summary>
	/// Opens the start panel of CUserInfo.LevelNo, or closes it and lets the hero walk again.
	/// </summary>
	public void ShowOpenLevelPanel(bool bShow)
	{
		if(bShow)
		{
			// The level is loaded before Refresh so the panel reads the level it will start.
			CLevelManager.Instance.LoadLevel(1, CUserInfo.Instance.LevelNo);
			IOpenLevelPanel.Refresh();
			ReqShowPanel(IOpenLevelPanel.gameObject, true);
		}
		else
		{
			ReqShowPanel(IOpenLevelPanel.gameObject, false);
			m_CHero.SetCurrentState(CHeroLobby.eHeroState.eIdle);
		}
	}

	/// <summary>
	/// The loading scene starts the level on the server and then loads GameLevel.
	/// </summary>
	public void StartGameLevel()
	{
		// Closed without animation because the scene changes right after.
		ReqShowPanel(IOpenLevelPanel.gameObject, false, true);

		// Set before LoadLevel so the value is in place when the loading scene runs.
		CConfigEx.Instance.GameStatusNext = CConfigEx.eGameStauts.Level;
		Application.LoadLevel("GameLoading");
	}

	//----------------------------------------------------------------------------------
	// Mini-map
	public void OnClickMiniMap(Vector3 posMiniMap)
	{
		// The mini-map turns the tap position into a level number. The move then clamps it through
		// GetLevelDoor, so a tap beyond the last level shows the last door's floor.
		OnMoveToLevelPosition(m_CMiniMap.GetLevelNoByPos(posMiniMap));
	}

	public void OnMoveToLevelPosition(int iLevelNo)
	{
		m_CMiniMap.CloseMiniMap();
		// Only the board scrolls; the hero stays where it was.
		ShowFloor(GetLevelDoor(iLevelNo).m_CLobbyFloor);
	}

	/// <summary>
	/// While the mini-map is open the HUD and the menu slide away.
	/// </summary>
	public void ShowLobbyPause(bool bPause, bool bInstant)
	{
		// Both calls take the negated flag, so pausing hides the HUD and menu and unpausing shows
		// them; bInstant is passed to both.
		m_CHudPanelLobby.Show(!bPause, bInstant);
		m_CLobbyMenu.Show(!bPause, bInstant);
	}

	/// <summary>
	/// Freezes the hero while the mini-map is open.
	/// </summary>
	public void ShowGamePause(bool bPause, bool bInstant)
	{
		m_CHero.MenuMode = bPause;
	}

	/// <summary>
	/// Ids are tested in rising order, so any id under 2000 is treated as head, e.g. 2005 goes to
	/// the body slot and 3100 to the bag. The hero's skin is then redrawn from the updated slots.
	/// </summary>
	public void OnCostumeEquipped(CCostumeInfo info)
	{
		// Costume ids: head 1000+, body 2000+, bag 3000+.
		if(info.id < 2000)
			CCostumeManager.Instance.m_CharacterCostume.Head.inUsed = info.id;
		else if(info.id < 3000)
			CCostumeManager.Instance.m_CharacterCostume.Body.inUsed = info.id;
		else
			CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed = info.id;

		m_CHero.RefreshCustomSkin();
	}

	//----------------------------------------------------------------------------------
	// Sound
	public bool BGM
	{
		// Write-only. True calls Play, which starts the track over from the beginning if it is
		// already playing.
		set
		{
			if(value)
				m_asBGM.Play();
			else
				m_asBGM.Stop();
		}
	}

	public bool SoundEffect
	{
		// Muting makes the PlayOneShot calls below silent; it does not stop them from being made.
		set { m_asSoundEffect.mute = !value; }
	}

	/// <summary>
	/// Every clip plays through the one effect source, so clips overlap rather than cut each other
	/// off, and all of them follow its mute.
	/// </summary>
	public void PlaySound_PotBroken() { m_asSoundEffect.PlayOneShot(m_acPotBroken); }
	public void PlaySound_TakeCoin() { m_asSoundEffect.PlayOneShot(m_acTakeCoin); }
	public void PlaySound_TakeHeart() { m_asSoundEffect.PlayOneShot(m_acTakeHeart); }
	public void PlaySound_CoinBundle() { m_asSoundEffect.PlayOneShot(m_acCoinBundle); }
	public void PlaySound_TreasureBoxFind() { m_asSoundEffect.PlayOneShot(m_acTreasureBoxFind); }
	public void PlaySound_ShakeTreasureBox() { m_asSoundEffect.PlayOneShot(m_acShakeTreasureBox); }
	public void PlaySound_TreasureBoxOpen() { m_asSoundEffect.PlayOneShot(m_acTreasureBoxOpen); }
	public void PlaySound_TakeTreasure() { m_asSoundEffect.PlayOneShot(m_acTakeTreasure); }
	public void PlaySound_ToolUpgrade() { m_asSoundEffect.PlayOneShot(m_acToolUpgrade); }
	public void PlaySound_ToolUpgrade_Effect() { m_asSoundEffect.PlayOneShot(m_acToolUpgrade_Effect); }
	public void PlaySound_ToolUpgrade_Success() { m_asSoundEffect.PlayOneShot(m_acToolUpgrade_Success); }
	public void PlaySound_Fountain() { m_asSoundEffect.PlayOneShot(m_acFountain); }
}
