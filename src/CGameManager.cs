/*
 * Runs one level scene: Awake loads the level data and finds the tool box, and Start launches a
 * coroutine that fills the HUD from that data, shows the mission and any tutorial, and only then
 * marks the level as started. During play, other code calls in to add score, moves, mission, gold
 * and item counts, to fly energy into four colour gauges that spawn random tools when full, and to
 * spend tools. Panels are instantiated lazily under the UI root and shown through CPopupManager. A
 * level ends in the failed panel, or in a completion coroutine that pays leftover moves as gold
 * and retries the server report until it succeeds or the player gives up. QuitLevel then hides
 * every created panel and loads the loading scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level scene controller on the "GameManager" object: the level's state, the HUD and tool box,
/// the level's panels and the way out through the loading scene.
/// </summary>
public class CGameManager : MonoBehaviour
{
	/// <summary>
	/// Assigned first thing in Awake, so it points to the most recently awoken scene instance.
	/// </summary>
	public static CGameManager THIS;

	/// <summary>
	/// Gauges are indexed 1 to 4; m_iEnergy has c_iEnergyGaugeCount + 1 entries so that colour
	/// numbers can index it directly and entry 0 goes unused.
	/// </summary>
	const int c_iEnergyGaugeCount = 4;
	/// <summary>
	/// A broken group of 3 blocks sends 3 * 5 = 15 energy to its colour's gauge.
	/// </summary>
	const int c_iEnergyPerBlock = 5;
	/// <summary>
	/// Each move left at completion pays this much gold, so 4 moves left give 40 bonus gold.
	/// </summary>
	const int c_iBonusGoldPerMove = 10;

	public GameObject m_UIRoot;
	public CHudPanel m_CHudPanel;
	/// <summary>
	/// Not set in the Inspector; Awake finds it on the "ToolBox" child of m_UIRoot.
	/// </summary>
	[HideInInspector]
	public CToolBox m_CToolBox;

	public Transform m_fxGetEnergy;
	public Transform m_fxGetEnergyEnd;
	public Transform m_fxCreateItem;
	public Transform m_posEnergyTarget;
	public GameObject m_QuakeEffect;
	public GameObject m_QuakeDust;

	// Sprites the level panels read
	public Sprite spScore_Star_On;
	public Sprite spBoosterSlotNormal;
	public Sprite spBoosterSlotSelected;
	public Sprite m_spIconLackBlocks;
	public Sprite m_spIconTreasure;
	public Sprite m_spIconSet;
	public Sprite spFriendNull;
	public Sprite spFont_Good;
	public Sprite spFont_Great;
	public Sprite spFont_Exellent;
	public Sprite spFont_Perfect;
	public Sprite spFont_Fantastic;
	public Sprite spFont_Friend_First;
	public Sprite spFont_Friend_Second;
	public Sprite spFont_Friend_Third;
	/// <summary>
	/// Indexed by rank minus one in SetItemGradeBG.
	/// </summary>
	public Sprite[] m_spItemGradeBG;

	// Tutorial demo blocks
	public GameObject m_TutorialBlock;
	public Sprite spBlock_1_1;
	public Sprite spBlock_2_1;
	public Sprite spBlock_3_1;
	public Sprite spBlock_4_1;
	public Sprite spBlock_5_1;

	// Panel prefabs
	public GameObject m_BuyNowPanel;
	public GameObject m_OkPanel;
	public GameObject m_YesNoPanel_Heart;
	public GameObject m_LoadingProgress;
	public GameObject m_NetworkErrorPanel;
	public GameObject m_ShortMessagePanel;
	public GameObject m_NotEnoughDiamondPanel;
	public GameObject m_NotEnoughGoldPanel;
	public GameObject m_DiamondMarketPanel;
	public GameObject m_GoldMarketPanel;
	public GameObject m_BoosterMarketPanel;
	public GameObject m_InstantMarketPanel;
	public GameObject m_ResultBuyDiamondPanel;
	public GameObject m_ResultBuyGoldPanel;
	public GameObject m_InviteBestFriendPanel;
	public GameObject m_ResultFriendInvitePanel_kakao;
	public GameObject m_OptionPanel;
	public GameObject m_QuitLevelPanel;
	public GameObject m_RetryLevelPanel;
	public GameObject m_NoMovePanel;
	public GameObject m_NoMoreMatchPanel;
	public GameObject m_LostItemPanel;
	public GameObject m_MissionPanel;
	public GameObject m_MissionSuccessPanel;
	public GameObject m_BonusTimePanel;
	public GameObject m_TutorialPanel;
	public GameObject m_LevelCompletePanel;
	public GameObject m_LevelFailedPanel;

	/// <summary>
	/// Cached panel components, null until the matching property below first instantiates the
	/// prefab.
	/// </summary>
	CBuyNowPanel m_CBuyNowPanel;
	COkPanel m_COkPanel;
	CYesNoPanel m_CYesNoPanel_Heart;
	CLoadingProgress m_CLoadingProgress;
	CNetworkErrorPanel m_CNetworkErrorPanel;
	CShortMessagePanel m_CShortMessagePanel;
	CNotEnoughDiamondPanel_Level m_CNotEnoughDiamondPanel;
	CNotEnoughGoldPanel_Level m_CNotEnoughGoldPanel;
	CDiamondMarketPanel_Level m_CDiamondMarketPanel;
	CGoldMarketPanel_Level m_CGoldMarketPanel;
	[HideInInspector]
	public CBoosterMarketPanel_Level m_CBoosterMarketPanel;
	CInstantMarketPanel m_CInstantMarketPanel;
	CResultBuyDiamondPanel_Level m_CResultBuyDiamondPanel;
	CResultBuyGoldPanel_Level m_CResultBuyGoldPanel;
	CInviteBestFriendPanel_level m_CInviteBestFriendPanel;
	CResultFriendInvitePanel_kakao m_CResultFriendInvitePanel_kakao;
	COption_LevelPanel m_COptionPanel;
	CQuitLevelPanel m_CQuitLevelPanel;
	[HideInInspector]
	public CRetryLevelPanel m_CRetryLevelPanel;
	CNoMovePanel m_CNoMovePanel;
	CNoMoreMatchPanel m_CNoMoreMatchPanel;
	CLostItemPanel m_CLostItemPanel;
	CMissionPanel m_CMissionPanel;
	CMissionSuccessPanel m_CMissionSuccessPanel;
	CBonusTimePanel m_CBonusTimePanel;
	CTutorialPanel m_CTutorialPanel;
	CLevelCompletePanel m_CLevelCompletePanel;
	CLevelFailedPanel m_CLevelFailedPanel;

	/// <summary>
	/// Every panel made here, so leaving the level can take them off CPopupManager's stack.
	/// </summary>
	List<GameObject> m_lstPanels = new List<GameObject>();

	/// <summary>
	/// Built by CoLevelComplete, so it is null until a level has been completed in this scene.
	/// </summary>
	[HideInInspector]
	public CLevelCompleteInfo m_LevelCompleteInfo;

	/// <summary>
	/// Levels whose first play shows the tutorial with the level's number as its code.
	/// </summary>
	int[] m_iTutorialLevelNos = { 1, 2, 12, 16, 21, 35, 46, 58 };

	CBoardManager.eItemId m_eSelectedToolId;
	/// <summary>
	/// Accumulated energy per colour, reset to 0 for one gauge by UpdateRandomItem.
	/// </summary>
	int[] m_iEnergy = new int[c_iEnergyGaugeCount + 1];

	/// <summary>
	/// False until CoStartLevel has finished the mission panel and any tutorial.
	/// </summary>
	bool m_bLevelStarted;
	bool m_bLevelCompleted;
	int m_iLeftMoves;
	int m_iMissionCount;
	int m_iScorePointLevel;
	int m_iItemCountLevel;
	int m_iGoldCountLevel;
	/// <summary>
	/// The set counts come from the level data in CoStartLevel; the left counts change only through
	/// their setters, which also update the HUD.
	/// </summary>
	int m_iQuakeSetCount;
	int m_iQuakeLeftCount;
	int m_iBatSetCount;
	int m_iBatLeftCount;

	#region panels
	/// <summary>
	/// Each panel is made under m_UIRoot from its prefab on first use and reused afterwards.
	/// </summary>
	T GetPanel<T>(ref T panel, GameObject prefab) where T : Component
	{
		if(null == panel)
		{
			// NGUITools.AddChild instantiates the prefab as a child of m_UIRoot.
			GameObject go = NGUITools.AddChild(m_UIRoot, prefab);
			// Recorded so that QuitLevel can hide it when leaving the level.
			m_lstPanels.Add(go);
			panel = go.GetComponent<T>();
		}
		return panel;
	}

	/// <summary>
	/// Reading any of these properties creates its panel if needed, so even a read such as
	/// IMissionPanel.gameObject instantiates the prefab on first use.
	/// </summary>
	public CBuyNowPanel IBuyNowPanel { get { return GetPanel(ref m_CBuyNowPanel, m_BuyNowPanel); } }
	public COkPanel IOkPanel { get { return GetPanel(ref m_COkPanel, m_OkPanel); } }
	public CYesNoPanel IYesNoPanel_Heart { get { return GetPanel(ref m_CYesNoPanel_Heart, m_YesNoPanel_Heart); } }
	public CLoadingProgress ILoadingProgress { get { return GetPanel(ref m_CLoadingProgress, m_LoadingProgress); } }
	CNetworkErrorPanel INetworkErrorPanel { get { return GetPanel(ref m_CNetworkErrorPanel, m_NetworkErrorPanel); } }
	public CShortMessagePanel IShortMessagePanel { get { return GetPanel(ref m_CShortMessagePanel, m_ShortMessagePanel); } }
	public CNotEnoughDiamondPanel_Level INotEnoughDiamondPanel { get { return GetPanel(ref m_CNotEnoughDiamondPanel, m_NotEnoughDiamondPanel); } }
	public CNotEnoughGoldPanel_Level INotEnoughGoldPanel { get { return GetPanel(ref m_CNotEnoughGoldPanel, m_NotEnoughGoldPanel); } }
	public CDiamondMarketPanel_Level IDiamondMarketPanel { get { return GetPanel(ref m_CDiamondMarketPanel, m_DiamondMarketPanel); } }
	public CGoldMarketPanel_Level IGoldMarketPanel { get { return GetPanel(ref m_CGoldMarketPanel, m_GoldMarketPanel); } }
	public CBoosterMarketPanel_Level IBoosterMarketPanel { get { return GetPanel(ref m_CBoosterMarketPanel, m_BoosterMarketPanel); } }
	public CInstantMarketPanel IInstantMarketPanel { get { return GetPanel(ref m_CInstantMarketPanel, m_InstantMarketPanel); } }
	public CResultBuyDiamondPanel_Level IResultBuyDiamondPanel { get { return GetPanel(ref m_CResultBuyDiamondPanel, m_ResultBuyDiamondPanel); } }
	public CResultBuyGoldPanel_Level IResultBuyGoldPanel { get { return GetPanel(ref m_CResultBuyGoldPanel, m_ResultBuyGoldPanel); } }
	public CInviteBestFriendPanel_level IInviteBestFriendPanel { get { return GetPanel(ref m_CInviteBestFriendPanel, m_InviteBestFriendPanel); } }
	public CResultFriendInvitePanel_kakao IResultFriendInvitePanel_kakao { get { return GetPanel(ref m_CResultFriendInvitePanel_kakao, m_ResultFriendInvitePanel_kakao); } }
	public COption_LevelPanel IOptionPanel { get { return GetPanel(ref m_COptionPanel, m_OptionPanel); } }
	CQuitLevelPanel IQuitLevelPanel { get { return GetPanel(ref m_CQuitLevelPanel, m_QuitLevelPanel); } }
	public CRetryLevelPanel IRetryLevelPanel { get { return GetPanel(ref m_CRetryLevelPanel, m_RetryLevelPanel); } }
	public CNoMovePanel INoMovePanel { get { return GetPanel(ref m_CNoMovePanel, m_NoMovePanel); } }
	public CNoMoreMatchPanel INoMoreMatchPanel { get { return GetPanel(ref m_CNoMoreMatchPanel, m_NoMoreMatchPanel); } }
	public CLostItemPanel ILostItemPanel { get { return GetPanel(ref m_CLostItemPanel, m_LostItemPanel); } }
	CMissionPanel IMissionPanel { get { return GetPanel(ref m_CMissionPanel, m_MissionPanel); } }
	CMissionSuccessPanel IMissionSuccessPanel { get { return GetPanel(ref m_CMissionSuccessPanel, m_MissionSuccessPanel); } }
	CBonusTimePanel IBonusTimePanel { get { return GetPanel(ref m_CBonusTimePanel, m_BonusTimePanel); } }
	CTutorialPanel ITutorialPanel { get { return GetPanel(ref m_CTutorialPanel, m_TutorialPanel); } }
	CLevelCompletePanel ILevelCompletePanel { get { return GetPanel(ref m_CLevelCompletePanel, m_LevelCompletePanel); } }
	CLevelFailedPanel ILevelFailedPanel { get { return GetPanel(ref m_CLevelFailedPanel, m_LevelFailedPanel); } }

	/// <summary>
	/// The panel stack lives in CPopupManager; these hand on to it.
	/// </summary>
	public void ReqShowPanel(GameObject goPanel, bool bShow, bool bInstant = false)
	{
		CPopupManager.ReqShowPanel(goPanel, bShow, bInstant);
	}

	public void RefreshShowPanel()
	{
		CPopupManager.RefreshShowPanel();
	}

	public bool MenuMode
	{
		get { return CPopupManager.MenuMode; }
		set { CPopupManager.MenuMode = value; }
	}

	public void ShowLoadingProgress(bool bShow)
	{
		// The loading panel is toggled directly rather than through CPopupManager; BringForward
		// raises it above the other panels each time it is shown.
		ILoadingProgress.gameObject.SetActive(bShow);
		if(bShow)
		{
			NGUITools.BringForward(ILoadingProgress.gameObject);
		}
	}

	public IEnumerator CoShowMissionPanel(bool bShow, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		ReqShowPanel(IMissionPanel.gameObject, bShow);
	}

	public void ShowTutorialPanel(bool bShow, int iCodeId)
	{
		if(bShow)
		{
			// The code and Refresh are set before the show request, so the panel opens with its
			// content.
			ITutorialPanel.CodeId = iCodeId;
			ITutorialPanel.Refresh();
		}
		ReqShowPanel(ITutorialPanel.gameObject, bShow);
	}

	public void SetItemGradeBG(UI2DSprite spBG, UILabel lbRank, int iRank)
	{
		// iRank is 1-based: rank 1 uses m_spItemGradeBG[0], and a rank outside 1 to the array
		// length throws IndexOutOfRangeException.
		spBG.sprite2D = m_spItemGradeBG[iRank - 1];
		lbRank.text = iRank.ToString();
	}
	#endregion panels

	#region level state
	public bool LevelStarted
	{
		get { return m_bLevelStarted; }
	}

	public bool LevelCompleted
	{
		get { return m_bLevelCompleted; }
		set { m_bLevelCompleted = value; }
	}

	public int LeftMoves
	{
		get { return m_iLeftMoves; }
		set
		{
			m_iLeftMoves = value;
			// The setter mirrors the value to the HUD; CoStartLevel writes the field directly once
			// so that the HUD is skipped.
			m_CHudPanel.Moves = m_iLeftMoves;
		}
	}

	public string MissionName
	{
		get { return CLevelManager.Instance.MissionName; }
	}

	public int MissionTargetCount
	{
		get { return CLevelManager.Instance.MissionTargetCount; }
	}

	public int MissionCount
	{
		get { return m_iMissionCount; }
		set
		{
			m_iMissionCount = value;
			m_CHudPanel.MissionCount = m_iMissionCount;
		}
	}

	public int ScorePointLevel
	{
		get { return m_iScorePointLevel; }
	}

	public int ItemCountLevel
	{
		get { return m_iItemCountLevel; }
		set
		{
			m_iItemCountLevel = value;
			m_CHudPanel.ItemCount1 = m_iItemCountLevel;
		}
	}

	public int GoldCountLevel
	{
		get { return m_iGoldCountLevel; }
		set
		{
			m_iGoldCountLevel = value;
			m_CHudPanel.GoldPoint = m_iGoldCountLevel;
		}
	}

	/// <summary>
	/// A group of n blocks scores n * n, so bigger groups are worth more.
	/// </summary>
	public void GetScorePoint(Vector3 pos, int iCount)
	{
		// For example, one group of 4 adds 16, while two groups of 2 add only 8; pos is not used.
		m_iScorePointLevel += iCount * iCount;
		m_CHudPanel.ScorePoint = m_iScorePointLevel;
	}

	public bool HasQuake
	{
		// True when the level data sets at least one quake.
		get { return 0 < m_iQuakeSetCount; }
	}

	public int QuakeSetCount
	{
		get { return m_iQuakeSetCount; }
	}

	public int QuakeLeftCount
	{
		get { return m_iQuakeLeftCount; }
		set
		{
			m_iQuakeLeftCount = value;
			m_CHudPanel.QuakeLeftCount = m_iQuakeLeftCount;
		}
	}

	public int BatSetCount
	{
		get { return m_iBatSetCount; }
	}

	public int BatLeftCount
	{
		get { return m_iBatLeftCount; }
		set
		{
			m_iBatLeftCount = value;
			m_CHudPanel.BatLeftCount = m_iBatLeftCount;
		}
	}

	public void ShowQuakeEffect(bool bShow)
	{
		m_QuakeEffect.SetActive(bShow);
	}

	public IEnumerator CoQuakeDust()
	{
		m_CHudPanel.ShowQuakeAnimation();
		m_QuakeDust.SetActive(true);
		// The dust stays up for 1.5 seconds and is then turned off.
		yield return new WaitForSeconds(1.5f);
		m_QuakeDust.SetActive(false);
	}
	#endregion level state

	#region tool mode
	public bool IsToolMode
	{
		// The tool mode flag lives in CToolBox; setting it here sets it there.
		get { return m_CToolBox.IsToolMode; }
		set { m_CToolBox.IsToolMode = value; }
	}

	public CBoardManager.eItemId SelectedToolId
	{
		get { return m_eSelectedToolId; }
	}

	public void SetToolMode(CBoardManager.eItemId eToolId)
	{
		// Only records the choice; it does not turn tool mode on.
		m_eSelectedToolId = eToolId;
	}

	/// <summary>
	/// The used tool comes off the tool box slot and the inventory; the server hears of it with
	/// the next call.
	/// </summary>
	public void SetToolUsed(CBoardManager.eItemId eToolId)
	{
		// The tool box slot is updated first, and then one piece is taken from the inventory;
		// UseBoosterItem does nothing when no pieces are left.
		m_CToolBox.SetToolUsed(eToolId);
		CInventory.Instance.UseBoosterItem(eToolId);
	}
	#endregion tool mode

	#region energy and random items
	/// <summary>
	/// Broken blocks send their energy flying to the gauge; it is added when it lands.
	/// </summary>
	public void ReqGetEnergy(Vector3 pos, int iCount, int iColor)
	{
		// A zero or negative count spawns no effect and adds no energy.
		if(0 >= iCount)
			return;

		Transform fx = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxGetEnergy, pos, Quaternion.identity);
		// The flying effect carries the scaled energy: 3 blocks send 15. The energy is added only
		// when the effect lands, which happens outside this method.
		StartCoroutine(fx.GetComponent<CGetEnergyMove>().CoGetEnergyMove(iColor, iCount * c_iEnergyPerBlock, m_posEnergyTarget.position));
	}

	public IEnumerator CoGetEnergy_End(Vector3 posTarget)
	{
		// Spawns the landing effect from the "Effect" pool and waits 0.1 seconds; the effect is
		// not despawned here.
		PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxGetEnergyEnd, posTarget, Quaternion.identity);
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Colours 1 to 4 each fill a gauge; a full gauge puts its item on a random block. Colour 5
	/// has no gauge.
	/// </summary>
	public void AddEnergy(int iColor, int iValue)
	{
		// Colours above the gauge count return before the array is touched.
		if(c_iEnergyGaugeCount < iColor)
			return;

		m_iEnergy[iColor] += iValue;
		// For example, with EnergyPointMax 100 and a gauge at 90, a 3-block group adds 15,
		// reaching 105, and starts an item. The gauge is not reset here, so further energy on a
		// still-full gauge starts another CoCreateRandomItem until UpdateRandomItem clears it. No
		// items are started once LevelCompleted is true.
		if(CUserInfo.Instance.EnergyPointMax <= m_iEnergy[iColor] && !LevelCompleted)
		{
			StartCoroutine(CBoardManager.THIS.CoCreateRandomItem(iColor, m_posEnergyTarget.position));
		}
	}

	/// <summary>
	/// Gauges 1 to 4 give the tool box's tools in its slot order.
	/// </summary>
	public CBoardManager.eItemId GetRandomItemId(int iIndex)
	{
		// Any index other than 1 to 3, including 4 and 0, gives the bomb.
		switch(iIndex)
		{
		case 1: return CBoardManager.eItemId.eToolDrillH;
		case 2: return CBoardManager.eItemId.eToolDrillV;
		case 3: return CBoardManager.eItemId.eToolDynamite;
		default: return CBoardManager.eItemId.eToolBomb;
		}
	}

	public void UpdateRandomItem(int iIndex)
	{
		m_iEnergy[iIndex] = 0;
	}

	public CBoardManager.eItemId GetNewRandomItemId()
	{
		// Random.Range on ints excludes the upper bound, so this picks 1 to 4 with equal chance.
		return GetRandomItemId(Random.Range(1, c_iEnergyGaugeCount + 1));
	}

	public IEnumerator CoShowCreateItemEffect(Vector3 posStart, CBlockPiece bp)
	{
		Transform fx = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxCreateItem, posStart, Quaternion.identity);
		// The tween and the wait both last 0.5 seconds, so the effect returns to the pool once it
		// reaches the block.
		LeanTween.move(fx.gameObject, bp.m_BlockBase.transform.position, 0.5f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.5f);
		PathologicalGames.PoolManager.Pools["Effect"].Despawn(fx);
	}
	#endregion energy and random items

	//----------------------------------------------------------------------------------
	void Awake()
	{
		THIS = this;

		// Loads the level before any Start runs, because CoStartLevel reads
		// CLevelManager.Instance.m_LevelData.
		CLevelManager.Instance.LoadLevel(CLevelManager.Instance.m_iOpenLobbyId, CUserInfo.Instance.LevelNo);

		m_CToolBox = m_UIRoot.transform.FindChild("ToolBox").GetComponent<CToolBox>();
	}

	void Start()
	{
		StartCoroutine(CoStartLevel());
	}

	void Update()
	{
		// The HUD depth is written only when the board's value differs from it.
		if(m_CHudPanel.Depth != CBoardManager.THIS.LeftDepth)
		{
			m_CHudPanel.Depth = CBoardManager.THIS.LeftDepth;
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Each Escape press requests the quit panel again.
			ReqShowPanel(IQuitLevelPanel.gameObject, true);
		}
	}

	/// <summary>
	/// Waits one frame so the HUD's and the board's own Start have run, then fills the HUD and
	/// the tool box, applies the boosters, shows the mission and the level's tutorial, and lets
	/// play begin.
	/// </summary>
	IEnumerator CoStartLevel()
	{
		yield return null;

		CLevelData levelData = CLevelManager.Instance.m_LevelData;

		// Leaves menu mode in CPopupManager for play.
		MenuMode = false;

		m_CHudPanel.SetMissionIcon(CLevelManager.Instance.IconName);
		m_CHudPanel.MissionTargetCount = MissionTargetCount;
		MissionCount = 0;
		m_CHudPanel.ScorePoint = 0;
		GoldCountLevel = 0;
		ItemCountLevel = 0;

		// The quake and bat counts come from the level data; the HUD shows each icon only when the
		// count is above zero.
		m_iQuakeSetCount = levelData.quake;
		m_CHudPanel.HasQuake = HasQuake;
		QuakeLeftCount = m_iQuakeSetCount;
		m_iBatSetCount = levelData.bat;
		m_CHudPanel.HasBat = 0 < m_iBatSetCount;
		BatLeftCount = m_iBatSetCount;

		// Stored in the field only, without the HUD, so that the value can still change before
		// LeftMoves pushes it once further down.
		m_iLeftMoves = levelData.moves;

		m_CToolBox.LoadToolBoxSetting();

		CBoardManager.THIS.BGM = CConfigEx.Instance.BGM;
		CBoardManager.THIS.SoundEffect = CConfigEx.Instance.SoundEffect;
		CBoardManager.THIS.UpdateItemProperties();
		// The HUD takes the moves once, with the moves booster in: a count of 5 or less reaches its label late.
		LeftMoves = m_iLeftMoves;

		ReqShowPanel(IMissionPanel.gameObject, true);
		// Gives the mission panel 2.2 seconds on screen before the tutorial or play.
		yield return new WaitForSeconds(2.2f);

		// Runs only on the first play of a listed level, and the level number is the tutorial
		// code: level 12 shows code 12. Levels not in the array get -1 from IndexOf and skip it.
		if(!CLevelManager.Instance.IsCompletedLevel && 0 <= System.Array.IndexOf(m_iTutorialLevelNos, levelData.level))
		{
			ShowTutorialPanel(true, levelData.level);
			// Polls every frame until the panel deactivates itself; LevelStarted stays false
			// meanwhile.
			while(ITutorialPanel.gameObject.activeSelf)
			{
				yield return null;
			}
		}

		m_bLevelStarted = true;
	}

	/// <summary>
	/// The tk2d pause button does what the HUD's pause button does.
	/// </summary>
	public void OnTTClick()
	{
		m_CHudPanel.OnGamePauseButtonClick();
	}

	//----------------------------------------------------------------------------------
	public void ReqLevelFailed()
	{
		// Set on failure as well, which stops AddEnergy from creating items.
		LevelCompleted = true;
		ILevelFailedPanel.Refresh();
		ReqShowPanel(ILevelFailedPanel.gameObject, true);
	}

	public void ReqLevelComplete()
	{
		StartCoroutine(CoLevelComplete());
	}

	/// <summary>
	/// Mission success, then the moves left turn into bonus gold, the result goes to the server,
	/// and the complete panel shows it.
	/// </summary>
	IEnumerator CoLevelComplete()
	{
		// Leaves tool mode so that no tool can be used during the completion sequence.
		IsToolMode = false;

		yield return new WaitForSeconds(1.0f);

		IMissionSuccessPanel.Refresh();
		ReqShowPanel(IMissionSuccessPanel.gameObject, true);
		yield return new WaitForSeconds(1.5f);
		// Hidden instantly rather than animated, so the bonus panel can follow at once.
		ReqShowPanel(IMissionSuccessPanel.gameObject, false, true);

		int iBonusGold = 0;
		// With no moves left, the bonus panel is skipped and the bonus stays 0.
		if(0 < LeftMoves)
		{
			ReqShowPanel(IBonusTimePanel.gameObject, true);
			IBonusTimePanel.MoveCount = LeftMoves;
			yield return new WaitForSeconds(1.5f);
			ReqShowPanel(IBonusTimePanel.gameObject, false, true);

			iBonusGold = LeftMoves * c_iBonusGoldPerMove;
		}

		m_LevelCompleteInfo = new CLevelCompleteInfo();
		m_LevelCompleteInfo.levelNo = CLevelManager.Instance.m_LevelData.level;
		m_LevelCompleteInfo.score = ScorePointLevel;
		m_LevelCompleteInfo.starCount = m_CHudPanel.GetScoreTargetCount();
		// gold is the collected gold plus the bonus, and gold_ext is the bonus alone: 120
		// collected and 3 moves left give gold 150 and gold_ext 30. exp is set equal to the score.
		m_LevelCompleteInfo.gold = GoldCountLevel + iBonusGold;
		m_LevelCompleteInfo.gold_ext = iBonusGold;
		m_LevelCompleteInfo.itemCount = ItemCountLevel;
		m_LevelCompleteInfo.exp = ScorePointLevel;
		m_LevelCompleteInfo.move = LeftMoves;
		// The HUD's gold is updated to the total including the bonus.
		GoldCountLevel = m_LevelCompleteInfo.gold;

		// Each attempt shows the loading panel around the server call. On failure the network
		// error panel asks the player, and declining quits to the start state, so the complete
		// panel is not shown.
		while(true)
		{
			ILoadingProgress.Message = Localization.Get("ConnectingToServer");
			ShowLoadingProgress(true);
			yield return StartCoroutine(CServerManager.Instance.CoLevelComplete(m_LevelCompleteInfo));
			ShowLoadingProgress(false);

			if(CServerManager.Instance.LevelCompleteResult)
				break;

			yield return StartCoroutine(CCoFuncEx.CoShowNetworkErrorPanel(INetworkErrorPanel));
			if(!INetworkErrorPanel.ReConnect)
			{
				QuitLevel(CConfigEx.eGameStauts.Start);
				yield break;
			}
		}

		// Reached only after the server has accepted the result.
		CAnalyticsManager.LevelComplete(m_LevelCompleteInfo.levelNo);

		ILevelCompletePanel.Refresh();
		ReqShowPanel(ILevelCompletePanel.gameObject, true);
	}

	//----------------------------------------------------------------------------------
	public void DoAfterLevelCompleteWork(CConfigEx.eGameStauts eNext, int iNextLevelNo = 0)
	{
		// Only Lobby_NextLevel changes the level number; any other choice keeps the current one.
		if(CConfigEx.eGameStauts.Lobby_NextLevel == eNext)
		{
			CUserInfo.Instance.LevelNo = iNextLevelNo;
		}
		QuitLevel(eNext);
	}

	/// <summary>
	/// The loading scene reads GameStatusNext: the lobby, or the level again through the server's
	/// level start.
	/// </summary>
	public void QuitLevel(CConfigEx.eGameStauts eNext, int iResult = 0)
	{
		CConfigEx.Instance.GameStatusNext = eNext;

		// Hidden instantly rather than animated, because the scene is replaced right after.
		for(int i = 0; i < m_lstPanels.Count; i++)
		{
			ReqShowPanel(m_lstPanels[i], false, true);
		}

		// Loading a scene this way destroys this scene's objects, this manager and its panels
		// included.
		Application.LoadLevel("GameLoading");
	}
}
