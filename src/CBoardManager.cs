/*
 * Runs the play board of a block-matching game as one Unity component. It builds cells and blocks
 * from the open level's data and keeps them in the m_GridPieces grid. Each turn is driven by
 * counters and flags that Update polls. Requests raise m_iReqGravityWork, and Update then starts
 * CoGravityWork, which drops blocks and runs queued matches and item actions. When nothing else is
 * busy, CoGravityWork scrolls the view and, after a move, lets spiders, gears, bats and quakes act
 * before it asks for gravity again. Rows count up from 0 at the bottom, while the level data
 * stores its rows top first, so every read flips the row index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//====================================
// CBoardManager Class
//====================================
public partial class CBoardManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it is valid only after that; a second instance would overwrite it.
	/// </summary>
	public static CBoardManager THIS;

	//===================================
	// Board layout
	//===================================
	// Cell size; the board shows c_iScreenRows rows, rows counting up from 0 at the bottom.
	const float c_fGridPosValue = 0.136718f;
	/// <summary>
	/// Precomputed reciprocal of the cell size, so converting a distance into cells can multiply
	/// instead of divide.
	/// </summary>
	const float c_fGridPosValueDiv = 1f / c_fGridPosValue;
	const float c_fScrollDownTime = 0.25f;
	const int c_iScreenRows = 8;

	public GameObject m_camMain;
	public GameObject m_LevelBoard;
	public eScrollMode m_eScrollMode = eScrollMode.eTop;

	public int m_iCols;
	public int m_iRows;
	public CGridPiece[,] m_GridPieces;
	Vector3[,] m_GridPositions;
	/// <summary>
	/// One fall time per row, filled in CreateLevelBoard.
	/// </summary>
	float[] m_tblMoveTime;
	Vector3 m_posLevelBoard;
	/// <summary>
	/// Running counter for block ids; CreateBlock pre-increments it, so the first id handed out is
	/// 1.
	/// </summary>
	int m_iBlockUID;

	public int ScreenRow_Top { get; set; }
	/// <summary>
	/// With ScreenRow_Top 12 the view spans rows 5 to 12; with ScreenRow_Top 3 the bottom clamps to
	/// row 0.
	/// </summary>
	public int ScreenRow_Bottom { get { return Mathf.Max(0, ScreenRow_Top - c_iScreenRows + 1); } }
	int ConnectedBlocks_ScreenRow_Top { get { return ScreenRow_Top; } }
	public int ScrollRow { get; set; }
	public int LevelBoardPos { get; set; }
	/// <summary>
	/// Rows still below the view; 0 means the view already shows row 0, and ReqRemoveTopBlocks then
	/// does nothing.
	/// </summary>
	public int LeftDepth { get { return ScreenRow_Bottom; } }

	//===================================
	// Prefabs, effects and targets
	//===================================
	public GameObject m_GridSprite;
	public GameObject[] m_DecoSprite = new GameObject[1];
	public GameObject m_BlockBase;
	public GameObject m_BlockFrozen;
	public GameObject m_BlockPollution;
	public GameObject m_BlockItem;
	public GameObject m_BlockClockwork;
	public GameObject m_pfBlockNo;
	public GameObject m_BatEffect;
	public GameObject m_ToolFan;
	public GameObject m_fxToolTween;
	public GameObject m_fxGetItem;
	public GameObject[] m_fxTools = new GameObject[4];
	public CEffectMessage[] m_GoodJobMessage = new CEffectMessage[10];
	public GameObject m_MissionGuide;
	public tk2dSprite m_spCantMove;

	public Transform[] m_fxHit = new Transform[5];
	public Transform[] m_fxHighlight = new Transform[1];
	public Transform[] m_fxBlockShine = new Transform[4];
	public Transform[] m_fxGetTreasure = new Transform[3];
	public Transform[] m_fxMagicWind = new Transform[5];
	public Transform m_fxHitFrozen;
	public Transform m_fxHitIron;
	public Transform m_fxHitFog;
	public Transform m_fxHitObstacle;
	public Transform m_fxMagicLight;
	public Transform m_fxMagicFire;
	public Transform m_fxMagicFireReady;
	public Transform m_fxMagicWindReady;
	public Transform m_fxOpenTreasureBox;
	public Transform m_fxGetTreasureMap;
	public Transform m_fxFreezeBlocks;
	public Transform m_fxSpiderActivated;
	public Transform m_fxToolBombExplosion;
	public Transform m_fxToolBombReady;
	public Transform m_fxToolBombTween;
	public Transform m_fxToolDynamiteItemReady;
	public Transform m_fxToolDynamiteTween;
	public Transform m_fxBonusFireWork;
	public Transform m_fxBonusCoinEnd;
	public Transform m_ItemBacklight;
	public Transform m_TreasureMapBacklight;

	public Transform m_posMissionTarget;
	public Transform m_posMovesTarget;
	public Transform m_posItemTarget;

	//===================================
	// Sound
	//===================================
	public AudioSource m_asSoundEffect;
	public AudioSource m_asBGM;
	public AudioClip m_acBlockHit_1, m_acBlockFalling_1, m_acBomb, m_acDrill, m_acPickAxe;
	public AudioClip m_acMagic_9BlockBroken, m_acMagic_Water, m_acMagic_Tonado, m_acMagic_Lightning;
	public AudioClip m_acIceBlockHit, m_acIronBlockHit;
	public AudioClip m_acTakeItem, m_acTakeMission, m_acTakeCoin, m_acTakeTreasure;
	public AudioClip m_acStageStar_1, m_acStageStar_2, m_acStageStar_3;
	public AudioClip m_acPannelOpen, m_acPannelClose, m_acButtonClick;
	public AudioClip m_acShakeTreasureBox, m_acTreasureBoxOpen;
	public AudioClip m_acEmptyEnergy, m_acRankUp, m_acMissionSuccess, m_acGoldFinger, m_acCantGoldFinger;
	public AudioClip m_acLevelComplete, m_acLevelFailed, m_acWonderful, m_acFireWork, m_acWow;
	public AudioClip m_acBat_Close, m_acBat_Open, m_acBat_Fly, m_acBat_Number2;
	public AudioClip m_acQuake, m_acQuake_Notice;

	float m_fTime_PlaySound_BlockHit;
	float m_fTime_PlaySound_Magic;
	float m_fTime_PlaySound_IceBlock;
	float m_fTime_PlaySound_IronBlock;
	float m_fTime_PlaySound_TakeCoin;
	float m_fTime_PlaySound_PannelOpen;
	float m_fTime_PlaySound_CantGoldFinger;
	float m_fTime_PlaySound_BlockFalling;

	/// <summary>
	/// Write-only switch; true unmutes the music source, false mutes it.
	/// </summary>
	public bool BGM
	{
		set { m_asBGM.mute = !value; }
	}

	public bool SoundEffect
	{
		set { m_asSoundEffect.mute = !value; }
	}

	//===================================
	// Turn state
	//===================================
	bool m_bIsOnGravityWork;
	/// <summary>
	/// Pending gravity requests. CoGravityWork zeroes it at the start of each pass and loops again
	/// if anything raised it during the pass.
	/// </summary>
	int m_iReqGravityWork;
	/// <summary>
	/// Non-zero marks that a move was played; the end of a settled gravity run then performs the
	/// after-move turn once and resets it.
	/// </summary>
	public int m_iReqMovesWork;
	/// <summary>
	/// While above zero, Update starts no gravity work, input is locked and the end-of-turn step is
	/// skipped.
	/// </summary>
	public int m_iIsOnToolMode;
	/// <summary>
	/// Counts running treasure collections; the end-of-turn step in CoGravityWork waits until it is
	/// back to zero.
	/// </summary>
	public int m_iOnGetItems;
	int m_iOnCreateRandomItem;
	bool m_bIsOnConnectedBlockDestroyed;
	bool m_bIsOnQuake;
	bool m_bMissionGuide;
	CBlockPiece m_MissionTarget;
	float m_timeLastTime;
	float m_fLastPreviewTime;

	public bool IsOnBat { get; set; }
	public bool SetPreviewMode { get; set; }
	public bool IsOnPreviewMode { get; set; }
	public bool IsToolSelected { get; set; }

	public int m_iBlockCount_Startup;
	public int m_iBlockCount_Now;
	public int m_iBlockCount_Dump;
	/// <summary>
	/// CoShowGoodJobMessage shows a message only when this is 10 or more, and then zeroes it.
	/// </summary>
	int m_iLastDestroyedConnectedBlockCount;
	/// <summary>
	/// Cycles through the ten m_GoodJobMessage slots, wrapping from 9 back to 0.
	/// </summary>
	int m_iGoodJobMessageIndex;
	int m_iIndexConnectedBlocks;
	int m_iIndexWorkBlocks;
	/// <summary>
	/// Spiders that fired this turn; zeroed by CoAfterMoveObstacleWorks before obstacles act,
	/// raised by ReqSpiderWork.
	/// </summary>
	int m_iReqSpiderWork;
	int m_iDynamite_Block_Count;
	int m_iSelectedBlockColor;

	// Written by CheckNoMoreMatch.
	int m_iColor1, m_iColor2, m_iColor3, m_iColor4, m_iColor5;
	int m_iTool_Color1, m_iTool_Color2, m_iTool_Color3, m_iTool_Color4, m_iTool_Color5;
	int m_iTouchableColor1, m_iTouchableColor2, m_iTouchableColor3, m_iTouchableColor4, m_iTouchableColor5;
	int m_iMatchableColor1, m_iMatchableColor2, m_iMatchableColor3, m_iMatchableColor4, m_iMatchableColor5;
	int m_iConnectableColor1, m_iConnectableColor2, m_iConnectableColor3, m_iConnectableColor4, m_iConnectableColor5;

	public int LeftTreasureCount { get; set; }
	public int LeftTreasureSetCount_21 { get; set; }
	public int LeftTreasureSetCount_22 { get; set; }
	public int LeftTreasureSetCount_23 { get; set; }
	public int LeftTreasureSetCount_24 { get; set; }
	public int LeftTreasureSetCount_41 { get; set; }
	public int LeftTreasureSetCount_42 { get; set; }
	public int LeftTreasureSetCount_43 { get; set; }
	public int LeftTreasureSetCount_44 { get; set; }

	//===================================
	// Drag
	//===================================
	public tk2dSprite m_OnDraggingBlockBase;
	/// <summary>
	/// Its game object is shown and hidden through ShowDragLeftTimeProgress.
	/// </summary>
	public CToolMoveFinger m_CToolMoveFinger;
	public CBlockBase m_DraggingBlockStart;
	public Color m_ColorNormal = Color.white;
	public Color m_ColorOnDrag = new Color(1f, 1f, 1f, 0.5f);
	public Color m_ColorNoMove = new Color(1f, 0.4f, 0.4f, 1f);
	public float m_timeDraggingBlockStart;
	public float m_fDraggingBlockDuration = 2.5f;
	public bool m_bOnReqMoveBlock;
	bool m_bOnFlinchDragBlock;
	bool m_bShowDragLeftTimeProgress;
	int m_iGoldFinger_Rank;

	public bool IsOnDraggingBlock { get; set; }

	public bool ShowDragLeftTimeProgress
	{
		get { return m_bShowDragLeftTimeProgress; }
		set
		{
			// The flag is stored even when no finger object is assigned; only the object's
			// visibility depends on it.
			m_bShowDragLeftTimeProgress = value;
			if(null != m_CToolMoveFinger)
				m_CToolMoveFinger.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Shows the draining gauge of the drag's last seconds above the finger (board-local position).
	/// </summary>
	public void ReqShowDragLeftTimeProgress(Vector3 posLocal)
	{
		// Lifts the gauge 0.1 units above the given point; the position is board-local, not world
		// space.
		posLocal.y += 0.1f;
		m_CToolMoveFinger.transform.localPosition = posLocal;
		ShowDragLeftTimeProgress = true;
	}

	//===================================
	// Tools and boosters
	//===================================
	bool HasBonusTime, HasBonusMoves, HasBonusScore, HasBonusMana, HasBonusRandomItem;
	eItemId m_SelectedToolId;
	int m_SelectedToolCol;
	int m_SelectedToolRow;
	GameObject m_SelectedToolTween;
	CToolDrillH[] m_Tools_DrillH;
	int m_iTools_DrillH_Index;
	CToolDrillV[] m_Tools_DrillV;
	int m_Tools_DrillV_Index;
	CBlockPiece m_bpSelectedRandomItem;

	// Bomb patterns by rank (row = rank - 1): cross, wide cross, 3x3.
	static readonly int[] BombTableCount = { 5, 9, 9 };
	/// <summary>
	/// Read with BombTableY as (dx, dy) pairs, using only the first BombTableCount[rank - 1]
	/// entries of the row; the zeros after them are padding. Rank 1 covers the centre and its four
	/// neighbours.
	/// </summary>
	static readonly int[,] BombTableX = {
		{ 0, -1, 1, 0, 0, 0, 0, 0, 0 },
		{ 0, -1, 1, 0, 0, -2, 2, 0, 0 },
		{ -1, 0, 1, -1, 0, 1, -1, 0, 1 } };
	/// <summary>
	/// Rank 2 adds cells two steps away on each axis, for example entry 7 is (0, -2), two rows
	/// below the centre; rank 3 covers the full 3x3 square.
	/// </summary>
	static readonly int[,] BombTableY = {
		{ 0, 0, 0, -1, 1, 0, 0, 0, 0 },
		{ 0, 0, 0, -1, 1, 0, 0, -2, 2 },
		{ 1, 1, 1, 0, 0, 0, -1, -1, -1 } };

	//===================================
	// Work lists
	//===================================
	List<sItemAction> m_ItemActions = new List<sItemAction>();
	/// <summary>
	/// Blocks let go by a drag; each gravity pass matches them after they land and then clears the
	/// list.
	/// </summary>
	List<CBlockPiece> m_bpReqDestroyConnectedBlock = new List<CBlockPiece>();
	/// <summary>
	/// Scanned at every gravity pass; a piece at or below the view's bottom row is collected.
	/// </summary>
	public List<CBlockPiece> m_lstTreasureSet = new List<CBlockPiece>();
	List<CBlockPiece> m_bpBatWorks = new List<CBlockPiece>();
	List<CBlockPiece> m_bpQuakeWorks = new List<CBlockPiece>();
	List<CBlockPiece> m_bpsCheckGearWork = new List<CBlockPiece>();
	List<CBlockPiece> m_bpsCheckGearWork_Complete = new List<CBlockPiece>();
	List<CBlockPiece> m_lstCheckPieces = new List<CBlockPiece>();
	List<CBlockPiece> m_lstClosedBlocks = new List<CBlockPiece>();
	List<CBlockPiece> m_lstClosedGroupBlocks = new List<CBlockPiece>();
	List<CBlockPiece> m_lstOpenedGroupBlocks = new List<CBlockPiece>();
	List<CBlockPiece> m_lstRandomItem = new List<CBlockPiece>();
	List<CBlockPiece> m_lstSameColorBlocks = new List<CBlockPiece>();
	List<CBlockPiece> m_lstSelectedSameColorBlocks = new List<CBlockPiece>();
	List<CBlockPiece> m_lstSplashDamageBlocks = new List<CBlockPiece>();
	List<CBlockPiece> m_lstSuggestedPieces = new List<CBlockPiece>();
	List<CBlockPiece> m_lstSaveScreenBlock;
	List<CGridPiece> m_lstSaveScreenGrid;
	/// <summary>
	/// A ring of 64 lists, created in Awake, so successive searches get their own list; an index
	/// wraps from 63 back to 0 and the list in that slot is reused.
	/// </summary>
	List<CBlockPiece>[] m_lstConnectedBlocks = new List<CBlockPiece>[64];
	List<CBlockPiece>[] m_lstWorkBlocks = new List<CBlockPiece>[64];
	List<CBlockPiece>[] m_lstMatchablePieces = new List<CBlockPiece>[5];
	List<CGridPiece> m_lstFindPath = new List<CGridPiece>();
	List<CGridPiece> m_lstOpenSet = new List<CGridPiece>();
	List<CGridPiece> m_lstCloseSet = new List<CGridPiece>();
	List<Transform> m_lstDynamiteReady = new List<Transform>();
	/// <summary>
	/// Scratch arrays reused on every call instead of being allocated each time.
	/// </summary>
	CBlockPiece[] m_bpNeighbor = new CBlockPiece[4];
	CGridPiece[] m_gpNeighbor = new CGridPiece[4];
	/// <summary>
	/// The eight neighbours of a gear cell, filled clockwise from the upper-left cell by
	/// CheckObstacleGearWork.
	/// </summary>
	CBlockPiece[] m_bpObstacleWork = new CBlockPiece[8];
	CGridPiece[] m_gpObstacleWork = new CGridPiece[8];

	//===================================
	// Unity
	//===================================
	void Awake()
	{
		// Set before anything else here, so other components can reach the board during their own
		// Start.
		THIS = this;

		// The list arrays hold only nulls until these loops fill them, and every later use of the
		// lists depends on this.
		for(int i = 0; i < 64; i++)
		{
			m_lstConnectedBlocks[i] = new List<CBlockPiece>();
			m_lstWorkBlocks[i] = new List<CBlockPiece>();
		}
		for(int i = 0; i < 5; i++)
			m_lstMatchablePieces[i] = new List<CBlockPiece>();
	}

	void Start()
	{
		// The board is built first because InitManager looks for blocks to pick the top row and to
		// place the board.
		CreateLevelBoard();
		InitManager();
	}

	/// <summary>
	/// The m_bIsOnGravityWork check keeps a single CoGravityWork running; requests that arrive
	/// while it runs are picked up by its own loop.
	/// </summary>
	void Update()
	{
		// Blocks do not fall while one is held by the finger or a tool is working; the drop and the tool's end request
		// gravity again.
		if(0 < m_iReqGravityWork && false == m_bIsOnGravityWork && false == IsOnDraggingBlock && 0 == m_iIsOnToolMode)
			StartCoroutine(CoGravityWork());
	}

	//===================================
	// Board set-up
	//===================================
	/// <summary>
	/// Builds the cells and blocks of the open level (CLevelManager.m_LevelData).
	/// </summary>
	void CreateLevelBoard()
	{
		CLevelData levelData = CLevelManager.Instance.m_LevelData;
		// The row count comes from the level data, and the column count from its first row, so
		// every row is taken to be as wide as the first.
		m_iRows = levelData.blocks.Count;
		m_iCols = levelData.blocks[0].Count;

		// Fall time by the number of rows fallen.
		m_tblMoveTime = new float[m_iRows];
		// For example, index 0 gives 0.08 s and index 3 gives 0.20 s.
		for(int i = 0; i < m_iRows; i++)
			m_tblMoveTime[i] = 0.08f + 0.04f * i;

		PrepareGetGridPos();
		m_GridPieces = new CGridPiece[m_iCols, m_iRows];
		for(int iRow = 0; iRow < m_iRows; iRow++)
		{
			for(int iCol = 0; iCol < m_iCols; iCol++)
			{
				CGridPiece gp = new CGridPiece(iCol, iRow);
				gp.CreateGridPiece();
				m_GridPieces[iCol, iRow] = gp;

				// The data row is flipped; with 10 rows, board row 0 reads data row 9. A value of
				// 0 leaves the cell empty, and void cells get no block whatever the data holds.
				int iBlockData = levelData.blocks[m_iRows - 1 - iRow][iCol];
				if(0 != iBlockData && false == gp.m_bIsVoid)
					CreateBlock(gp, iBlockData);
			}
		}
		// Whatever the startup count has reached once all blocks exist becomes the current count.
		m_iBlockCount_Now = m_iBlockCount_Startup;
	}

	void CreateBlock(CGridPiece gp, int iBlockData)
	{
		CBlockPiece bp = new CBlockPiece(iBlockData, gp.m_iCol, gp.m_iRow);
		bp.m_iBlock_UID = ++m_iBlockUID;
		bp.CreateBlockPiece();
		gp.m_CBlockPiece = bp;
		// The cell is marked occupied together with its block, so the empty flag and the block
		// reference stay in step.
		gp.m_bIsEmpty = false;
	}

	public int GetGridId(int iCol, int iRow)
	{
		// Uses the same row flip as CreateLevelBoard, so row 0 here is the last data row.
		return CLevelManager.Instance.m_LevelData.grids[m_iRows - 1 - iRow][iCol];
	}

	/// <summary>
	/// Puts the board in its idle, playable state: the view on the top row, no drag, no work
	/// pending. Used at level start and when play continues after the moves ran out.
	/// </summary>
	public void InitManager()
	{
		m_bOnReqMoveBlock = false;
		m_bIsOnConnectedBlockDestroyed = false;
		m_iIsOnToolMode = 0;
		m_iOnGetItems = 0;
		m_iReqMovesWork = 0;
		m_ItemActions.Clear();
		m_bpReqDestroyConnectedBlock.Clear();

		IsOnDraggingBlock = false;
		ShowDragLeftTimeProgress = false;
		m_OnDraggingBlockBase.gameObject.SetActive(false);
		m_spCantMove.gameObject.SetActive(false);

		// The top row is recomputed from the blocks, and the scroll row and board position are set
		// to match at once, without animation.
		ScreenRow_Top = GetScreenRow_Top();
		ScrollRow = ScreenRow_Top;
		m_posLevelBoard = GetLevelBoardPos(ScreenRow_Top);
		m_LevelBoard.transform.localPosition = m_posLevelBoard;
	}

	/// <summary>
	/// The highest row that holds a block, so the view follows the surface as it is dug away.
	/// </summary>
	public int GetScreenRow_Top()
	{
		// The view never goes lower than showing rows 0 to 7. With 20 rows the scan stops above
		// row 7 and an empty board returns 7; with 5 rows the loop never runs and the result is 4.
		int iRowMin = Mathf.Min(c_iScreenRows - 1, m_iRows - 1);
		for(int iRow = m_iRows - 1; iRow > iRowMin; iRow--)
		{
			for(int iCol = 0; iCol < m_iCols; iCol++)
			{
				if(null != GetBlockPiece(iCol, iRow))
					return iRow;
			}
		}
		return iRowMin;
	}

	/// <summary>
	/// Puts a new block in an empty cell and lets it fall; returns the fall time.
	/// </summary>
	public float ReqSpawnBlock(int iCol, int iRow, int iBlockData)
	{
		// Returns 0 without spawning when the cell is outside the board, occupied or closed.
		CGridPiece gp = GetGridPiece(iCol, iRow);
		if(null == gp || false == gp.m_bIsEmpty || gp.IsClosed())
			return 0f;

		// The current count rises only if creating the block also raised the startup count.
		int iStartup = m_iBlockCount_Startup;
		CreateBlock(gp, iBlockData);
		if(iStartup < m_iBlockCount_Startup)
			m_iBlockCount_Now++;

		// The returned time is whatever ReqMoveDownBlock reports for the new cell.
		return ReqMoveDownBlock(iCol, iRow);
	}

	//===================================
	// Input
	//===================================
	public bool IsInputLock
	{
		// A pending request locks input as much as running work does, but a delayed request counts
		// only once its delay has passed.
		get
		{
			return m_bIsOnGravityWork || 0 < m_iReqGravityWork || m_bIsOnConnectedBlockDestroyed || 0 < m_iIsOnToolMode
				|| IsOnBat || IsOnPreviewMode || CGameManager.THIS.MenuMode || CGameManager.THIS.LevelCompleted;
		}
	}

	//===================================
	// Gravity and the turn
	//===================================
	/// <summary>
	/// Asks for the board to settle after fDelay seconds: blocks fall, queued matches and item
	/// actions run and, once nothing is busy, the view scrolls, the obstacles take their turn after
	/// a move and the mission is checked. (false) asks for nothing.
	/// </summary>
	public void ReqGravityWork(bool bReq, float fDelay = 0f)
	{
		// Zero or a negative delay raises the counter at once; a positive delay raises it later
		// from CoReqGravityWork.
		if(false == bReq)
			return;

		if(0f < fDelay)
			StartCoroutine(CoReqGravityWork(fDelay));
		else
			m_iReqGravityWork++;
	}

	IEnumerator CoReqGravityWork(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		m_iReqGravityWork++;
	}

	IEnumerator CoGravityWork()
	{
		m_bIsOnGravityWork = true;

		// Each pass clears the counter first, so matches or items that ask for gravity during the
		// pass cause one more pass.
		while(0 < m_iReqGravityWork)
		{
			m_iReqGravityWork = 0;

			// Bottom rows first, so each block lands on the ones already settled below it.
			float fWait = 0f;
			// Row 0 cannot fall, so the scan starts at row 1. fWait keeps the longest fall, so
			// matching begins only after every block has landed.
			for(int iRow = 1; iRow < m_iRows; iRow++)
			{
				for(int iCol = 0; iCol < m_iCols; iCol++)
					fWait = Mathf.Max(fWait, ReqMoveDownBlock(iCol, iRow));
			}
			if(0f < fWait)
			{
				PlaySound_BlockFalling();
				yield return new WaitForSeconds(fWait);
			}

			// Blocks dropped by a drag are matched once they have landed.
			for(int i = 0; i < m_bpReqDestroyConnectedBlock.Count; i++)
			{
				CBlockPiece bp = m_bpReqDestroyConnectedBlock[i];
				if(null != bp.m_CBlockBase && false == bp.m_bOnDestroying)
					ReqDestroyConnectedBlocks(bp.m_iCol, bp.m_iRow, true);
			}
			// The loop above re-reads Count, so any block queued while it runs is handled in this
			// pass before the list is cleared.
			m_bpReqDestroyConnectedBlock.Clear();

			// Tool items broken in a match fire now.
			for(int i = 0; i < m_ItemActions.Count; i++)
			{
				sItemAction action = m_ItemActions[i];
				switch(action.ItemId)
				{
				case eItemId.eToolDrillH:
					ReqDestroyHorizontalBlocks(action.iCol, action.iRow, action.iItemRank);
					break;
				case eItemId.eToolDrillV:
					ReqDestroyVerticalBlocks(action.iCol, action.iRow, action.iItemRank);
					break;
				case eItemId.eToolDynamite:
					ReqDestroySameBlocks(action.iCol, action.iRow, action.iColor, action.iItemRank);
					break;
				case eItemId.eToolBomb:
					ReqDestroyAreaBlocks(action.iCol, action.iRow, action.iItemRank);
					break;
				}
			}
			// As above, an action queued while the loop runs is still executed before this clear.
			m_ItemActions.Clear();

			// A treasure-map piece that reaches the bottom row of the view is collected.
			for(int i = m_lstTreasureSet.Count - 1; i >= 0; i--)
			{
				if(ScreenRow_Bottom >= m_lstTreasureSet[i].m_iRow)
					StartCoroutine(CoGetTreasureSetWork(m_lstTreasureSet[i]));
			}
		}

		// If anything is still busy, this step is skipped and m_iReqMovesWork stays set, so the
		// after-move turn runs at the end of a later gravity run.
		if(false == m_bIsOnConnectedBlockDestroyed && 0 == m_iIsOnToolMode && 0 == m_iOnGetItems && 0 == m_iOnCreateRandomItem && 0 == m_iReqGravityWork)
		{
			int iScreenRowTop = GetScreenRow_Top();
			// The view scrolls only when the highest occupied row has changed, and the scroll
			// finishes before the mission is checked.
			if(ScreenRow_Top != iScreenRowTop)
			{
				ScreenRow_Top = iScreenRowTop;
				yield return StartCoroutine(CoScrollDown(ScreenRow_Top));
			}

			CheckMissionComplete(true);
			// After a move the order is: message, spider activation, obstacles, bats, quake, then
			// a new gravity request. That request is served by the next Update, where
			// m_iReqMovesWork is 0 and the after-check runs.
			if(0 < m_iReqMovesWork && false == CGameManager.THIS.LevelCompleted)
			{
				m_iReqMovesWork = 0;
				StartCoroutine(CoShowGoodJobMessage());

				// A spider starts counting down once it has come into view.
				for(int iCol = 0; iCol < m_iCols; iCol++)
				{
					for(int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow++)
					{
						CBlockPiece bp = GetBlockPiece(iCol, iRow);
						if(null != bp && CBlockPiece.eBlockType.eSpider == bp.BlockType)
							bp.IsSpiderActivated = true;
					}
				}
				yield return StartCoroutine(CoAfterMoveObstacleWorks());
				// Bats act every BatSetCount moves; with a set count of 3, the third move brings
				// the count to 0, and CoDoBatWork resets it.
				if(0 < CGameManager.THIS.BatSetCount)
				{
					CGameManager.THIS.BatLeftCount--;
					if(0 >= CGameManager.THIS.BatLeftCount)
						StartCoroutine(CoDoBatWork());
				}
				yield return StartCoroutine(CoQuakeWorks());

				// Settle what the obstacles moved, then check the mission again.
				m_iReqGravityWork++;
			}
			else
			{
				// No move was made, so only what is left to play is checked.
				m_iReqMovesWork = 0;
				CheckMissionComplete(false);
			}
		}

		m_bIsOnGravityWork = false;
	}

	/// <summary>
	/// The counter brackets the collection, so the end-of-turn step in CoGravityWork waits for it
	/// to finish.
	/// </summary>
	IEnumerator CoGetTreasureSetWork(CBlockPiece bp)
	{
		m_iOnGetItems++;
		yield return StartCoroutine(CoGetTreasureSet(bp));
		m_iOnGetItems--;
	}

	/// <summary>
	/// Before: has the move met the mission, or made it unreachable. After: what is left to play.
	/// </summary>
	void CheckMissionComplete(bool bBefore)
	{
		// A mission name matching none of these cases checks nothing.
		switch(CLevelManager.Instance.MissionName)
		{
		case "score":
			if(bBefore) Check_Score_MissionComplete_Before(); else Check_Score_MissionComplete_After();
			break;
		case "percent":
			if(bBefore) Check_Percent_MissionComplete_Before(); else Check_Percent_MissionComplete_After();
			break;
		case "treasure":
			if(bBefore) Check_Treasure_MissionComplete_Before(); else Check_Treasure_MissionComplete_After();
			break;
		case "set":
			if(bBefore) Check_TreasureSet_MissionComplete_Before(); else Check_TreasureSet_MissionComplete_After();
			break;
		}
	}

	//===================================
	// Items taken from broken blocks
	//===================================
	public void ReqGetMission()
	{
		CGameManager.THIS.MissionCount++;
	}

	/// <summary>
	/// Magic water: one more move.
	/// </summary>
	public void ReqGetFood(int iCol, int iRow)
	{
		CGameManager.THIS.LeftMoves++;
	}

	public void ReqGetItem(int iCol, int iRow)
	{
		CGameManager.THIS.ItemCountLevel++;
	}

	public void ReqGetCoin(Vector3 pos, int iAmount, int iCol, int iRow)
	{
		CGameManager.THIS.GoldCountLevel += iAmount;
	}

    //===================================
    // Coroutine function
    //===================================
	IEnumerator CoDoBatWork()
	{
        // IsOnBat locks input while the bats work.
        IsOnBat = true;
		int		iCol;
        
		m_bpBatWorks.Clear();
		for ( iCol=0; iCol<m_iCols; iCol++ )
		{
			for ( int iRow=ScreenRow_Bottom; iRow<=ScreenRow_Top; iRow++ )
			{
				CBlockPiece bp = GetBlockPiece( iCol, iRow );
                // Candidates are plain stones in the view that can move and break and are neither
                // frozen nor polluted.
                if (bp != null && bp.BlockType == CBlockPiece.eBlockType.eStone && bp.IsMoveable && bp.IsBreakable && 0 >= bp.m_iFrozenLevel && bp.m_iPollutionLevel == 0)
                {
					m_bpBatWorks.Add( bp );
				}
			}
		}

        StartCoroutine(CoShowBatEffect());

        // At most 6 candidates are used. With 3 or fewer, nothing is polluted and input is freed
        // at once, but the countdown is reset only after the 2.7 s effect.
        int iMax = Mathf.Min(m_bpBatWorks.Count, 6);
        if (3 >= iMax)
        {
            IsOnBat = false;
            yield return new WaitForSeconds(2.7f);
            CGameManager.THIS.BatLeftCount = CGameManager.THIS.BatSetCount;
            yield break;
        }

        yield return new WaitForSeconds(2.2f);

        // The upper bound of Random.Range is exclusive for ints, so iMax 6 gives 3 to 5 targets
        // and iMax 4 always gives 3.
        int iTargetCount = UnityEngine.Random.Range(3, iMax);
        for (int i = 0; i < iTargetCount; i++)
        {
            int iIndex = UnityEngine.Random.Range(0, m_bpBatWorks.Count);
            CBlockPiece bp = m_bpBatWorks[iIndex];
            if (bp != null && bp.HasBlockItem == false)
            {
				bp.ReqPolluteBlock();
                yield return new WaitForSeconds(0.025f);
            }
            // The picked entry is removed whether or not it was polluted, so no block is drawn
            // twice; a block holding an item uses up a pick without change.
            m_bpBatWorks.RemoveAt(iIndex);
        }
        // Pads the work to about 0.6 s in total; for example, 4 targets wait 0.6 - 0.1 = 0.5 s
        // more.
        float fWait = (float)iTargetCount * 0.025f;
        fWait = 0.6f - fWait;
        if (0.0f < fWait)
        {
            yield return new WaitForSeconds(fWait);
        }

        CGameManager.THIS.BatLeftCount = CGameManager.THIS.BatSetCount;
        IsOnBat = false;
	}







    //=====================================
    // Bat Effect
    //=====================================
    IEnumerator CoShowBatEffect()
    {
        // CoDoBatWork starts this without waiting on it, so the wait after the spawn holds up
        // nothing else.
        GameObject.Instantiate(m_BatEffect);
        yield return new WaitForSeconds(2.7f);
    }







    //===================================
    // Quake Attributes
    //===================================
    private IEnumerator CoBeforeQuakeWorks()
    {
        // A warning shake one move before the quake. The camera position is saved and then
        // restored after 0.5 s, so the shake leaves no offset.
        Vector3 pos = m_camMain.transform.position;
        LeanTween.moveX(m_camMain.gameObject, 0.015f, 0.12f).setEase(LeanTweenType.easeShake).setRepeat(3);
        yield return new WaitForSeconds(0.5f);
        m_camMain.transform.position = pos;
    }

    public bool IsOnQuake
    {
        get
        {
            return m_bIsOnQuake;
        }
        set
        {
            // Clearing the flag hides the quake effect; setting it does not show it, which
            // CoDoQuakeWork does only once enough blocks qualify.
            m_bIsOnQuake = value;
            if (m_bIsOnQuake == false)
            {
                CGameManager.THIS.ShowQuakeEffect(false);
            }
        }
    }








    //===================================
    // Coroutine function
    //===================================
    IEnumerator CoQuakeWorks()
    {
        // Counts down once per move. With QuakeLeftCount at 3, the next move brings it to 2 with
        // no effect, the one after to 1 with the notice and shake, and the third to 0, which
        // starts the quake.
        if (CGameManager.THIS.HasQuake == false || IsOnQuake == true)
        {
            yield break;
        }

        CGameManager.THIS.QuakeLeftCount--;
        if (CGameManager.THIS.QuakeLeftCount <= 0)
        {
            PlaySound_Quake();

            CGameManager.THIS.QuakeLeftCount = 0;

            StartCoroutine(CGameManager.THIS.CoQuakeDust());

            yield return StartCoroutine(CoDoQuakeWork());
        }
        else if (CGameManager.THIS.QuakeLeftCount == 1)
        {
            PlaySound_QuakeNotice();
            StartCoroutine(CGameManager.THIS.CoQuakeDust());
            yield return StartCoroutine(CoBeforeQuakeWorks());
        }
	}

	IEnumerator	CoDoQuakeWork()
	{
        IsOnQuake = true;
        
        int		            iCol;
        int		            iRow;
        float               fWait = 0;

        // Candidates lie strictly between the view's bottom and top rows, are breakable and hold
        // no item.
        m_bpQuakeWorks.Clear();
        for ( iCol=0; iCol<m_iCols; iCol++ )
        {
            for ( iRow=ScreenRow_Bottom + 1; iRow<ScreenRow_Top; iRow++ )
            {
                CBlockPiece bp = GetBlockPiece( iCol, iRow );
                if (bp != null && bp.IsBreakable == true && bp.HasBlockItem == false)
                {
                    m_bpQuakeWorks.Add( bp );
                }
            }
        }
        


        // At most 8 candidates are used. With 4 or fewer, the quake is called off before any shake
        // and the countdown starts over.
        int iMax = Mathf.Min(m_bpQuakeWorks.Count, 8);
        if (4 >= iMax)
        {
            IsOnQuake = false;
            CGameManager.THIS.QuakeLeftCount = CGameManager.THIS.QuakeSetCount;
            yield break;
        }

        CGameManager.THIS.ShowQuakeEffect(true);
        Vector3 pos = m_camMain.transform.position;
        LeanTween.moveX(m_camMain.gameObject, 0.015f, 0.12f).setEase(LeanTweenType.easeShake).setRepeat(3);
        yield return new WaitForSeconds(0.35f);
        m_camMain.transform.position = pos;

        // iMax 8 gives 4 to 7 dumped blocks; each pick is removed, so no block is dumped twice.
        int iTargetCount = UnityEngine.Random.Range(4, iMax);
        for (int i = 0; i < iTargetCount; i++)
        {
            int iIndex = UnityEngine.Random.Range(0, m_bpQuakeWorks.Count);
            CBlockPiece bp = m_bpQuakeWorks[iIndex];
            if (bp != null)
            {
                bp.ReqDumpBlock(false, true);
                yield return new WaitForSeconds(0.020f);
            }
            m_bpQuakeWorks.RemoveAt(iIndex);
        }
        yield return null;
 
        // Lets the remaining blocks in the view fall before new ones are dropped in.
        yield return StartCoroutine(CoMoveDownBlocks());

        // Spawns two rows above the view's top, clamped to the last row; for example, top 10 of 20
        // rows gives 19 clamped to 12, no: it gives 12, and top 18 gives 19.
        int     iRowSpawn = (ScreenRow_Top + 2 < m_iRows - 1) ? ScreenRow_Top + 2 : m_iRows - 1;
        float   fWaitMax = 0;
        // Caps the attempts at twice the first target count. A repeat of the previous column is
        // skipped without using up the cap, while an occupied or closed top cell adds one target
        // so another column is tried.
        int     iCountTotal = iTargetCount * 2;
        int     ColPrev = -1;
        for (int i = 0; i < iTargetCount; i++ )
        {
            iCol = UnityEngine.Random.Range(0, 8);
            if (ColPrev == iCol)
            {
                continue;
            }

            ColPrev = iCol;
            if (0 >= iCountTotal--)
            {
                break;
            }

            CGridPiece gp = m_GridPieces[iCol, ScreenRow_Top];
            if (gp == null || gp.m_bIsEmpty == false || gp.IsClosed() == true)
            {
                iTargetCount++;
                continue;
            }
            fWait = ReqSpawnBlock(iCol, iRowSpawn, 14);
            fWaitMax = Mathf.Max(fWaitMax, fWait);

            // Spawns are staggered by 0.075 s, and the wait below covers the longest fall plus 0.1
            // s.
            yield return new WaitForSeconds(0.075f);
        }
        if (0.0f < fWaitMax)
        {
            yield return new WaitForSeconds(fWaitMax + 0.1f);
        }

        // The top row is recomputed and the view scrolled before the countdown is reset and the
        // quake flag cleared.
        ScreenRow_Top = GetScreenRow_Top();
        yield return StartCoroutine(CoScrollDown(ScreenRow_Top));

        CGameManager.THIS.QuakeLeftCount = CGameManager.THIS.QuakeSetCount;
        IsOnQuake = false;
	}





    IEnumerator CoMoveDownBlocks()
    {
        int iCol;
        int iRow;
        float fWait = 0;

        // Only rows in the view are dropped. Rows are scanned bottom-up within each column, so a
        // block below moves before the one above it, and the wait is the longest fall.
        for ( iCol=0; iCol<m_iCols; iCol++ )
        {
            for ( iRow=ScreenRow_Bottom; iRow<=ScreenRow_Top; iRow++ )
            {
                float fWaitNow = ReqMoveDownBlock(iCol, iRow);
                fWait = Mathf.Max( fWait, fWaitNow );
            }
        }

        yield return new WaitForSeconds(fWait);
    }







    
    IEnumerator CoAfterMoveObstacleWorks()
    {
        int     iCol;
        int     iRow;
        float   fWait = 0.0f;
        float   fWaitMax = 0.0f;
        // Both work counts are reset before obstacles act, because ReqSpiderWork and
        // CheckObstacleGearWork, when called during the scan, add to them.
        m_bpsCheckGearWork.Clear();

        m_iReqSpiderWork = 0;
        for ( iCol=0; iCol < m_iCols; iCol++ )
        {
            for ( iRow=ScreenRow_Bottom; iRow<=ScreenRow_Top; iRow++ )
            {
                CBlockPiece bp = GetBlockPiece(iCol, iRow);
                if (bp != null && bp.HasObstacle == true)
                {
                    fWait = bp.ReqAfterMoveObstacleWork();
                    fWaitMax = (fWait > fWaitMax) ? fWait : fWaitMax;
                }
            }
        }

        //===========
        if (0 < m_iReqSpiderWork)
        {
            // Pre-increments the ring index and wraps it; 63 becomes 64 and is reset to 0.
            int iIndex = ++m_iIndexWorkBlocks < 64 ? m_iIndexWorkBlocks : (m_iIndexWorkBlocks = 0);
            m_lstWorkBlocks[iIndex].Clear();
            for ( iCol=0; iCol < m_iCols; iCol++ )
            {
                for ( iRow=ScreenRow_Bottom; iRow<=ScreenRow_Top; iRow++ )
                {
                    CBlockPiece bp = GetBlockPiece( iCol, iRow );
                    if (bp!=null 
                        && null != bp.m_CBlockBase
                        && bp.BlockType == CBlockPiece.eBlockType.eStone 
                        && bp.HasBlockItem == false
                        && bp.IsMoveable == true
                        && bp.IsBreakable == true
                        && 0 >= bp.m_iFrozenLevel
                        && 0 >= bp.m_iPollutionLevel)
                    {
                        m_lstWorkBlocks[iIndex].Add( bp );                                
                    }
                }
            }

            int iCount = m_lstWorkBlocks[iIndex].Count;
            // Needs at least 10 plain blocks. Tries four per spider, but leave at least five
            // candidates undrawn; for example, 2 spiders and 12 candidates give min(8, 7) = 7
            // tries.
            if (10 <= iCount)
            {
                int iTargetCount = 4 * m_iReqSpiderWork;
                iTargetCount = Mathf.Min(iTargetCount, iCount - 5);

                Debug.LogFormat("CoSpiderWork : m_lstWorkBlocks[iIndex].Count={0}, iTargetCount={1}", iCount, iTargetCount);
                for (int i = 0; i < iTargetCount; i++)
                {
                    // Draws are not removed from the list, so a block can be drawn again; the
                    // frozen and pollution checks are read again at each draw.
                    int iGet = UnityEngine.Random.Range(0, iCount);
                    CBlockPiece bp = m_lstWorkBlocks[iIndex][iGet];
                    if (bp != null &&  null != bp.m_CBlockBase 
                        && bp.BlockType != CBlockPiece.eBlockType.eItem
                        && 0 >= bp.m_iFrozenLevel
                        && 0 >= bp.m_iPollutionLevel)
                    {
                        bp.ReqPolluteBlock();
                        yield return new WaitForSeconds(0.02f);
                    }
                }
            }                    
        }
        //====================================
            
        if (0 < m_bpsCheckGearWork.Count)
        {
            // When gear moves are queued the wait is at least 0.38 s, longer than the 0.3 s move
            // tween in ReqMoveBlock.
            fWaitMax = (0.38f > fWaitMax) ? 0.38f : fWaitMax;
        }

        // Gears turn after all obstacles and spiders have acted this turn.
        ReqGearWork();
        yield return new WaitForSeconds(fWaitMax);
    }

    /// <summary>
    /// Move codes: 1 right, 2 down, 3 left, 4 up; rows count from the bottom, so up is row + 1.
    /// </summary>
    private void ReqMoveBlockToNext(CBlockPiece bpFrom)
    {
        if (bpFrom == null)
        {
            return;
        }

        if (bpFrom.m_iMoveNext == 0)
            return;

        int iColTo = 0;
        int iRowTo = 0;

        switch (bpFrom.m_iMoveNext)
        {
            case 1: iColTo = bpFrom.m_iCol + 1; iRowTo = bpFrom.m_iRow; break;
            case 2: iColTo = bpFrom.m_iCol; iRowTo = bpFrom.m_iRow - 1; break;
            case 3: iColTo = bpFrom.m_iCol - 1; iRowTo = bpFrom.m_iRow; break;
            case 4: iColTo = bpFrom.m_iCol; iRowTo = bpFrom.m_iRow + 1; break;
        }

        // The code is cleared before the move, so a block moves at most once per code even when
        // ReqMoveBlock refuses a closed or occupied cell.
        bpFrom.m_iMoveNext = 0;
        CGridPiece gpFrom = GetGridPiece(bpFrom.m_iCol, bpFrom.m_iRow);
        CGridPiece gpTo = GetGridPiece(iColTo, iRowTo);
        ReqMoveBlock(bpFrom, gpFrom, gpTo);
    }

    private CBlockPiece GetNextMoveBlock(CBlockPiece bpFrom, out bool bMoveOK)
    {
        // Returns the block in the cell that bpFrom's code points to. bMoveOK is true when that
        // cell is open and empty. Off-board or closed targets give null with bMoveOK false.
        CBlockPiece bpRet = null;
        bMoveOK = false;

        if (bpFrom != null)
        {
            int iCol = 0;
            int iRow = 0;
            switch (bpFrom.m_iMoveNext)
            {
                case 1: iCol = bpFrom.m_iCol + 1; iRow = bpFrom.m_iRow; break;
                case 2: iCol = bpFrom.m_iCol; iRow = bpFrom.m_iRow - 1; break;
                case 3: iCol = bpFrom.m_iCol - 1; iRow = bpFrom.m_iRow; break;
                case 4: iCol = bpFrom.m_iCol; iRow = bpFrom.m_iRow + 1; break;
            }

            CGridPiece gpTO = GetGridPiece(iCol, iRow);
            if (gpTO != null && gpTO.m_bIsClosed == false)
            {
                if (gpTO.m_bIsEmpty == true)
                {
                    bMoveOK = true;
                }
                bpRet = GetBlockPiece(iCol, iRow);
            }
        }
        return bpRet;
    }

    /// <summary>
    /// Walks a chain from each queued block along the move codes. At an empty cell, the whole chain
    /// moves last member first, so each target is free before the block behind it moves in. A
    /// closed or off-board end moves nothing.
    /// </summary>
    private void ReqGearWork()
    {
        CBlockPiece bpHead;
        CBlockPiece bpNow;
        CGridPiece  gpFrom;
        CGridPiece  gpTo;

        m_bpsCheckGearWork_Complete.Clear();
        while (0 < m_bpsCheckGearWork.Count)
        {
            bpHead = m_bpsCheckGearWork[0];
            // Every block reached is removed from the queue, so each chain is handled once; the
            // 64-step count below caps a walk.
            m_bpsCheckGearWork.Remove(bpHead);

            if (bpHead == null)
            {
                // A null entry resets the chain and is skipped.
                m_bpsCheckGearWork_Complete.Clear();
                continue;
            }

            m_bpsCheckGearWork_Complete.Add(bpHead);

            bool bMoveOK = false;
            bpNow = bpHead;
            int iCount = 64;
            while (0 <= m_bpsCheckGearWork.Count)
            {
                if (--iCount <= 0)
                {
                    break;
                }

                bpNow = GetNextMoveBlock(bpNow, out bMoveOK);
                if (bpNow == null)
                {
                    if (bMoveOK == true)
                    {
                        for (int i = m_bpsCheckGearWork_Complete.Count - 1; i >= 0; i--)
                        {
                            ReqMoveBlockToNext(m_bpsCheckGearWork_Complete[i]);
                        }
                    }
                    break;
                }


                m_bpsCheckGearWork.Remove(bpNow);
                // Returning to the head means the chain is a ring, such as the eight cells around
                // one gear; a block pointing only at itself forms no ring.
                if (bpNow == bpHead)
                {
                    if (1 >= m_bpsCheckGearWork_Complete.Count)
                    {
                        break;
                    }

                    // The head's cell is emptied first so the last member, whose code points at
                    // it, can move in. The head's target is read from member 1 before member 1
                    // moves.
                    gpFrom = GetGridPiece(bpHead.m_iCol, bpHead.m_iRow);
                    gpFrom.m_CBlockPiece = null;
                    gpFrom.m_bIsEmpty = true;
                    gpTo = GetGridPiece(m_bpsCheckGearWork_Complete[1].m_iCol, m_bpsCheckGearWork_Complete[1].m_iRow);

                    for (int i = m_bpsCheckGearWork_Complete.Count - 1; i > 0; i--)
                    {
                        ReqMoveBlockToNext(m_bpsCheckGearWork_Complete[i]);
                    }

                    // A null source is passed because the head's cell was already cleared and may
                    // now hold the last member.
                    ReqMoveBlock(bpHead, null, gpTo);

                    break;
                }


                // An occupied next cell extends the chain; if that cell is free, the collected
                // chain moves and the walk ends.
                m_bpsCheckGearWork_Complete.Add(bpNow);
                if (bMoveOK == true)
                {
                    for (int i = m_bpsCheckGearWork_Complete.Count - 1; i >= 0; i--)
                    {
                        ReqMoveBlockToNext(m_bpsCheckGearWork_Complete[i]);
                    }
                    break;
                }
            }
            m_bpsCheckGearWork_Complete.Clear();
        }
    }


    IEnumerator CoObstacleWorks()
    {
        m_bpsCheckGearWork.Clear();

        float fWait = 0;
        float fWaitMax = 0;
        for (int iCol = 0; iCol < m_iCols; iCol++)
        {
            // Rows strictly inside the view are scanned; queued gear moves get at least 0.75 s.
            for (int iRow = ScreenRow_Bottom + 1; iRow < ScreenRow_Top; iRow++)
            {
                CBlockPiece bp = GetBlockPiece(iCol, iRow);
                if ( bp!= null && true == bp.HasObstacle)
                {
                    bp.ReqObstacleWork();
                }
            }
        }

        if (0 < m_bpsCheckGearWork.Count)
        {
            fWaitMax = (0.75f > fWaitMax) ? 0.75f : fWaitMax;
        }

        ReqGearWork();

        yield return new WaitForSeconds(fWaitMax);

    }

    IEnumerator CoObstacleIceMakerWork(CBlockPiece bpTarget, int iCol, int iRow, int iColTarget, int iRowTarget)
    {
        Vector3 pos = GetGridPos(iCol, iRow);
        Vector3 posTarget = GetGridPos(iColTarget, iRowTarget);

        // Converted to world space because the pooled effect is spawned and tweened in world
        // coordinates.
        pos = m_LevelBoard.transform.TransformPoint( pos );
        posTarget = m_LevelBoard.transform.TransformPoint( posTarget );

        Transform fxFreezeBlocks = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxFreezeBlocks, pos, Quaternion.identity);
        LeanTween.move(fxFreezeBlocks.gameObject, posTarget, 0.35f);
        yield return new WaitForSeconds(0.35f);
        // The target freezes only when the 0.35 s flight ends.
        bpTarget.ReqFreezeBlock();
    }
    public float ReqObstacleIceMakerWork(int iCol, int iRow, int iColTarget, int iRowTarget)
    {
        // A negative frozen level counts up by one with no effect and no wait, for example -2
        // becomes -1. At 0 the block is frozen after the flight, and 0.36 s is returned to cover
        // it. A positive level is left alone.
        float fWait = 0.0f;
        CBlockPiece bp = GetBlockPiece(iColTarget, iRowTarget);
        if ( bp != null )
        {
            if( 0 > bp.m_iFrozenLevel )
            {
                bp.m_iFrozenLevel ++;
            }
            else if( bp.m_iFrozenLevel == 0 )
            {
                StartCoroutine(CoObstacleIceMakerWork(bp, iCol, iRow, iColTarget, iRowTarget));
                fWait = 0.36f;
            }
        }

        return fWait;
    }


    //////////////////////////////////////////
    /// Obstacle worker spider

    /// <summary>
    /// 거미줄 작동 요청
    /// </summary>
    public void ReqSpiderWork(int iCol, int iRow)
    {
        // Only activated spiders count down in BlockNo. Starting from 3, the third call reaches 0,
        // counts one spider for CoAfterMoveObstacleWorks and plays the effect.
        CBlockPiece bpSpider = GetBlockPiece(iCol, iRow);


        if (null == bpSpider || null == bpSpider.m_CBlockBase || true == bpSpider.m_bOnDestroying)
        {
            return;
        }

        if (false == bpSpider.IsSpiderActivated)
        {
            return;
        }

        bpSpider.BlockNo--;
        if (0 < bpSpider.BlockNo)
        {
            return;
        }

        ++m_iReqSpiderWork;
        StartCoroutine(CoSpiderWork(bpSpider));
    }

    /// <summary>
    /// LeanTween completion callback, which passes its argument as object; it restores full scale
    /// after the punch tween.
    /// </summary>
    public static void	SetScale1( object obj )
    {
        Transform transTarget = (Transform)obj;
        if ( null != transTarget )
        {
            transTarget.localScale = new Vector3(1f, 1f, 1f);
        }
    }
    IEnumerator CoShowSpiderEffect(CBlockPiece bpSpider)
    {
        if (null == bpSpider || true == bpSpider.m_bOnDestroying || null == bpSpider.m_CBlockBase)
        {
            yield break;
        }

        // The pooled effect appears at the spider's world position, and the block's punch scale
        // ends through SetScale1.
        Transform fxSpiderActivated = PathologicalGames.PoolManager.Pools["Effect"].Spawn( m_fxSpiderActivated, bpSpider.m_CBlockBase.transform.position, Quaternion.identity );
        LeanTween.scale( bpSpider.m_CBlockBase.gameObject, new Vector3(1f, 1f, 1f), 0.45f ).setEase(LeanTweenType.punch).setOnComplete(SetScale1, bpSpider.m_CBlockBase.transform );
    }

    IEnumerator CoSpiderWork(CBlockPiece bpSpider)
    {
        // CoShowSpiderEffect never yields a wait, so the countdown is restored in the same frame.
        yield return StartCoroutine(CoShowSpiderEffect(bpSpider));

        bpSpider.BlockNo = bpSpider.m_iBlockNo_Start;
    }
    //////////////////////////////////////////////////




    public void CheckObstacleGearWork(int iCol, int iRow)
    {
        // The eight neighbours go clockwise from the upper-left cell: 0 upper-left, 1 up, 2
        // upper-right, 3 right, 4 lower-right, 5 down, 6 lower-left, 7 left.
        m_gpObstacleWork[0] = GetGridPiece(iCol - 1, iRow + 1);
        m_gpObstacleWork[1] = GetGridPiece(iCol, iRow + 1);
        m_gpObstacleWork[2] = GetGridPiece(iCol + 1, iRow + 1);
        m_gpObstacleWork[3] = GetGridPiece(iCol + 1, iRow);
        m_gpObstacleWork[4] = GetGridPiece(iCol + 1, iRow - 1);
        m_gpObstacleWork[5] = GetGridPiece(iCol, iRow - 1);
        m_gpObstacleWork[6] = GetGridPiece(iCol - 1, iRow - 1);
        m_gpObstacleWork[7] = GetGridPiece(iCol - 1, iRow);

        m_bpObstacleWork[0] = GetBlockPiece(iCol - 1, iRow + 1);
        m_bpObstacleWork[1] = GetBlockPiece(iCol, iRow + 1);
        m_bpObstacleWork[2] = GetBlockPiece(iCol + 1, iRow + 1);
        m_bpObstacleWork[3] = GetBlockPiece(iCol + 1, iRow);
        m_bpObstacleWork[4] = GetBlockPiece(iCol + 1, iRow - 1);
        m_bpObstacleWork[5] = GetBlockPiece(iCol, iRow - 1);
        m_bpObstacleWork[6] = GetBlockPiece(iCol - 1, iRow - 1);
        m_bpObstacleWork[7] = GetBlockPiece(iCol - 1, iRow);

        // Each neighbour's code points to the next cell clockwise. For example, the upper-left
        // block moves right into the top cell, and the right block moves down. The code is set
        // only when both its cell and the next cell are open.
        if (m_bpObstacleWork[0] != null && m_gpObstacleWork[0] != null && m_gpObstacleWork[0].m_bIsClosed == false && m_gpObstacleWork[1] != null && m_gpObstacleWork[1].m_bIsClosed == false)
        {
            m_bpObstacleWork[0].m_iMoveNext = 1;
            // The Contains check stops a block next to two gears from being queued twice; the gear
            // handled later sets its code.
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[0]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[0]);
            }
        }

        if (m_bpObstacleWork[1] != null && m_gpObstacleWork[1] != null && m_gpObstacleWork[1].m_bIsClosed == false && m_gpObstacleWork[2] != null && m_gpObstacleWork[2].m_bIsClosed == false)
        {
            m_bpObstacleWork[1].m_iMoveNext = 1;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[1]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[1]);
            }
        }

        if (m_bpObstacleWork[2] != null && m_gpObstacleWork[2] != null && m_gpObstacleWork[2].m_bIsClosed == false && m_gpObstacleWork[3] != null && m_gpObstacleWork[3].m_bIsClosed == false)
        {
            m_bpObstacleWork[2].m_iMoveNext = 2;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[2]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[2]);
            }
        }

        if (m_bpObstacleWork[3] != null && m_gpObstacleWork[3] != null && m_gpObstacleWork[3].m_bIsClosed == false && m_gpObstacleWork[4] != null && m_gpObstacleWork[4].m_bIsClosed == false)
        {
            m_bpObstacleWork[3].m_iMoveNext = 2;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[3]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[3]);
            }
        }

        if (m_bpObstacleWork[4] != null && m_gpObstacleWork[4] != null && m_gpObstacleWork[4].m_bIsClosed == false && m_gpObstacleWork[5] != null && m_gpObstacleWork[5].m_bIsClosed == false)
        {
            m_bpObstacleWork[4].m_iMoveNext = 3;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[4]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[4]);
            }
        }

        if (m_bpObstacleWork[5] != null && m_gpObstacleWork[5] != null && m_gpObstacleWork[5].m_bIsClosed == false && m_gpObstacleWork[6] != null && m_gpObstacleWork[6].m_bIsClosed == false)
        {
            m_bpObstacleWork[5].m_iMoveNext = 3;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[5]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[5]);
            }
        }

        if (m_bpObstacleWork[6] != null && m_gpObstacleWork[6] != null && m_gpObstacleWork[6].m_bIsClosed == false && m_gpObstacleWork[7] != null && m_gpObstacleWork[7].m_bIsClosed == false)
        {
            m_bpObstacleWork[6].m_iMoveNext = 4;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[6]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[6]);
            }
        }

        if (m_bpObstacleWork[7] != null && m_gpObstacleWork[7] != null && m_gpObstacleWork[7].m_bIsClosed == false && m_gpObstacleWork[0] != null && m_gpObstacleWork[0].m_bIsClosed == false)
        {
            m_bpObstacleWork[7].m_iMoveNext = 4;
            if (false == m_bpsCheckGearWork.Contains(m_bpObstacleWork[7]))
            {
                m_bpsCheckGearWork.Add(m_bpObstacleWork[7]);
            }
        }
    }



    /// <summary>
    /// Fails when the target is occupied or the source cell is closed. A null source means the
    /// caller already cleared it. The grid is updated at once, while the block's sprite tweens for
    /// 0.3 s along the one axis that changes.
    /// </summary>
    bool ReqMoveBlock(CBlockPiece bpFrom, CGridPiece gpFrom, CGridPiece gpTo)
    {
        if (bpFrom != null && gpTo != null && gpTo.m_bIsEmpty == true)
        {
            if (gpFrom != null)
            {
                if (gpFrom.m_bIsClosed == true)
                {
                    return false;
                }
                gpFrom.m_CBlockPiece = null;
                gpFrom.m_bIsEmpty = true;
            }

            float fDuration = 0.3f;
            bool bMoveX = true;

            if (bpFrom.m_iCol == gpTo.m_iCol)
            {
                bMoveX = false;
            }

            bpFrom.m_iCol = gpTo.m_iCol;
            bpFrom.m_iRow = gpTo.m_iRow;
            gpTo.m_CBlockPiece = bpFrom;
            gpTo.m_bIsEmpty = false;
            bpFrom.m_posBlockPiece = GetGridPos(gpTo.m_iCol, gpTo.m_iRow);

            if (bMoveX == true)
            {
                LeanTween.moveLocalX(bpFrom.m_CBlockBase.gameObject, bpFrom.m_posBlockPiece.x, fDuration).setEase(LeanTweenType.easeInQuad).setOnComplete(OnBlockPieceUpdatePos, bpFrom);
            }
            else
            {
                LeanTween.moveLocalY(bpFrom.m_CBlockBase.gameObject, bpFrom.m_posBlockPiece.y, fDuration).setEase(LeanTweenType.easeInQuad).setOnComplete(OnBlockPieceUpdatePos, bpFrom);
            }

            return true;
        }

        return false;
    }

    void OnMoveBlockCompleteX(object obj)
    {
        CBlockPiece bp = (CBlockPiece)obj;
        if (null == bp)
        {
            return;
        }
        // Shakes the block around 0.01 on X for 0.15 s, then runs OnBlockPieceUpdatePos like a
        // normal move.
        LeanTween.moveLocalX(bp.m_CBlockBase.gameObject, 0.01f, 0.15f).setEase(LeanTweenType.easeShake).setOnComplete(OnBlockPieceUpdatePos, bp);
    }

    void OnMoveBlockCompleteY(object obj)
    {
        CBlockPiece bp = (CBlockPiece)obj;
        if (null == bp)
        {
            return;
        }
        // The same shake on the Y axis.
        LeanTween.moveLocalY(bp.m_CBlockBase.gameObject, 0.01f, 0.15f).setEase(LeanTweenType.easeShake).setOnComplete(OnBlockPieceUpdatePos, bp);
    }

    /// <summary>
    /// 시간 끝나면 맨 위줄 블럭들을 모두 땡겨 아래로 보내자
    /// </summary>
    bool ReqRemoveTopBlocks()
    {
        // Does nothing once the view reaches row 0 or while suggested pieces exist.
        if (0 == LeftDepth || 0 < m_lstSuggestedPieces.Count)
        {
            return false;
        }

        int     iRow = ScreenRow_Top;
        bool    bNeedDown = false;

        for (int iColTemp = 0; iColTemp < m_iCols; iColTemp++)
        {
            CGridPiece gp = GetGridPiece(iColTemp, iRow);
            // Dumps every block in the view's top row whose cell is open, then asks for gravity
            // after 0.65 s; returns whether anything was dumped.
            if (gp != null && gp.m_CBlockPiece != null && false == gp.m_bIsClosed)
            {
                gp.m_CBlockPiece.ReqDumpBlock(false, true);
                bNeedDown = true;
            }
        }

        if (bNeedDown == true)
        {
            ReqGravityWork(true, 0.65f);
            return true;
        }

        return false;
    }



    IEnumerator CoShowGoodJobMessage()
    {
        // Below 10 the count is left as it is, so it can grow over further moves.
        if (10 > m_iLastDestroyedConnectedBlockCount)
        {
            yield break;
        }
        int iGoodJobCount = m_iLastDestroyedConnectedBlockCount;
        m_iLastDestroyedConnectedBlockCount = 0;

        // Pre-incremented, so after slot 9 the next message uses slot 0.
        if (10 <= ++m_iGoodJobMessageIndex)
        {
            m_iGoodJobMessageIndex = 0;
        }

        if (m_GoodJobMessage[m_iGoodJobMessageIndex].gameObject.activeSelf == false)
        {
            m_GoodJobMessage[m_iGoodJobMessageIndex].gameObject.SetActive(true);
        }

        PlaySound_Wow();
        m_GoodJobMessage[m_iGoodJobMessageIndex].ShowMessage( iGoodJobCount );
        // Each message restarts at the centre of its parent.
        m_GoodJobMessage[m_iGoodJobMessageIndex].transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(1.1f);
    }

    public bool CheckEmptyLowerBlock(int iCol, int iRow)
    {
        // True only when the cell below exists, is marked empty and holds no block; row 0 always
        // gives false.
        int iRowLower = iRow - 1;
        if (0 <= iRowLower && m_iRows > iRowLower)
        {
            if (true == m_GridPieces[iCol, iRowLower].m_bIsEmpty && null == m_GridPieces[iCol, iRowLower].m_CBlockPiece)
            {
                return true;
            }
        }
        return false;
    }


    public bool NeedMoveDownBlock( int iCol, int iRow )
    {
        // Only rows 1 and up can fall. A block in an open cell falls only when the cell below is
        // open and empty, so a closed cell below stops it.
        if (0 < iRow && m_iRows > iRow)
        {
            if (m_GridPieces[iCol, iRow].m_bIsEmpty == true || m_GridPieces[iCol, iRow].m_bIsClosed == true)
            {
                return false;
            }

            CBlockPiece bp = m_GridPieces[iCol, iRow].m_CBlockPiece;
            if (null == bp)
            {
                return false;
            }
            int iRowLower = iRow - 1;
            if (false == m_GridPieces[iCol, iRowLower].m_bIsClosed && true == m_GridPieces[iCol, iRowLower].m_bIsEmpty)
            {
                return true;
            }
        }

        return false;
    }
}
