/*
 * Represents one cell of the puzzle board and drives its Unity objects. SetBlockData looks a data
 * id up in CLevelManager's block table and fills the type, colour, level, ice level and item id,
 * and assigning BlockType derives the movement and break flags. CreateBlockPiece then uses those
 * fields to build the base sprite, overlays, countdown number and backlight under CBoardManager's
 * level board, and finishes with CreateBlockItem. Later the board hits the cell through
 * CoDestroyBlock, which removes ice first, then block levels. A cell that reaches zero grants its
 * item and is destroyed, and SetBlockDestroyed tells the board. The cell shares board-wide
 * counters with the CBoardManager singleton: block counts, treasure counts and m_iOnGetItems.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

/// <summary>
/// A plain class, not a MonoBehaviour, so it cannot run coroutines itself; its visible side is the
/// instantiated m_BlockBase object, whose CBlockBase component points back here through
/// m_CBlockPiece.
/// </summary>
public class CBlockPiece
{
    // The colour numbers of m_iBlockColor.
    public enum eBlockColor
    {
        /// <summary>
        /// Value 0 marks a colourless cell: either the treasure-box background stone or an item
        /// cell whose colour CreateBlockItem moved into m_iColor.
        /// </summary>
        eNone = 0,
        eBlue,
        eRed,
        eMagenta,
        eYellow,
        eGreen,
    };

    public enum eBlockType
    {
        /// <summary>
        /// eVoid, eNull and eDecoration have no case in the BlockType setter, so a cell given one
        /// of them keeps whatever flag values it already had.
        /// </summary>
        eVoid = -1,
        eNull = 0,
        eStone,
        eIron,
        eItem,	//item type
        eFog,
        eSpider,
        eTreasureGlass = 11,
        eTreasureFrozen = 12,
        /// <summary>
        /// An alias, so eTreasure2 and eTreasureFrozen are the same value, 12, and a switch cannot
        /// list both.
        /// </summary>
        eTreasure2 = eTreasureFrozen,
        /// <summary>
        /// Treasure-map pieces run 21 to 24 and 41 to 44; in CreateBlockPiece each value raises its
        /// own LeftTreasureSetCount counter on the board.
        /// </summary>
        eTreasureSet2_1 = 21,
        eTreasureSet2_2,
        eTreasureSet2_3,
        eTreasureSet2_4,
        eTreasureSet4_1 = 41,
        eTreasureSet4_2,
        eTreasureSet4_3,
        eTreasureSet4_4,
        eDecoration = 101,
    };

    /// <summary>
    /// Sprite names are resolved once by GetBlockSpriteName and GetBlockItemSpriteName and cached
    /// here; Selected swaps the base sprite between m_strSpriteName and m_strSelectedSpriteName.
    /// </summary>
    public string m_strSpriteName;
    public string m_strSelectedSpriteName;
    public string m_strItemSpriteName;
    public string m_strCollectionSpriteName;
    public string m_strFrozenSpriteName;
    public string m_strMagicFrozenSpriteName;

    /// <summary>
    /// Unity objects owned by this cell; each stays null until CreateBlockPiece, CreateBlockItem,
    /// ReqFreezeBlock, ReqPolluteBlock or ShowCompleted creates it.
    /// </summary>
    public tk2dSprite m_BlockBase;
    public tk2dSprite m_BlockPollution;
    public GameObject m_BlockItem;
    public Transform m_BlockEffect;
    public Transform m_ItemBacklight;
    public tk2dSprite m_FrozenLevel;
    public tk2dSprite m_BlockNo;

    /// <summary>
    /// Assigning through the BlockType property also sets the flags below; CreateBlockItem writes
    /// this field directly to eItem, which leaves the flags as they were.
    /// </summary>
    CBlockPiece.eBlockType m_eBlockType = eBlockType.eStone;
    /// <summary>
    /// Both default to true; the BlockType setter and the IsBreakable setter change them.
    /// </summary>
    public bool IsDownable = true;
    public bool IsMoveable = true;
    /// <summary>
    /// Remaining hit points of the block. CoDestroyBlock subtracts from it, clamps it at 0 and
    /// treats 0 as destroyed.
    /// </summary>
    public int m_iBlockLevel = 1;

    /// <summary>
    /// Set only for gear obstacles in CreateBlockItem; ReqObstacleWork and ReqAfterMoveObstacleWork
    /// check it for null before turning it.
    /// </summary>
    CClockwork m_Clockwork;
    public CBlockBase m_CBlockBase;
    public GameObject m_fxHit = null;

    public int m_iBlock_UID;
    /// <summary>
    /// Base render order of the cell; it must be set before CreateBlockPiece. The item child draws
    /// at +2, the ice overlay at +3 and the pollution overlay at +4. Fog cells add 99 and
    /// treasure-map pieces add 999 to the stored value itself.
    /// </summary>
    public int m_iSortingOrder;
    public int m_iCol;
    public int m_iRow;
    /// <summary>
    /// Key into CLevelManager.Instance.m_mapBlockInfo; SetBlockData stores it even when the key is
    /// missing.
    /// </summary>
    public int m_iBlockData;
    /// <summary>
    /// Countdown value a spider cell starts with; BlockNo compares against it so the first
    /// assignment does not tween.
    /// </summary>
    public int m_iBlockNo_Start;
    public int m_iBlockNo;
    bool m_bSelected = false;
    public int m_iLastMoveCount = 0;
    bool m_bIsBreakable = false;
    public bool IsSpiderActivated = false;
    public bool HasBlockItem = false;
    public bool HasObstacle = false;
    /// <summary>
    /// m_iColor is the colour from level data. m_iBlockColor is the resolved colour 0 to 5 that
    /// GetBlockSpriteName derives from it; values above 10 make GetBlockSpriteName pick a random
    /// colour.
    /// </summary>
    public int m_iColor;
    public int m_iBlockColor;
    /// <summary>
    /// Ice layers on the cell: 0 means none and a positive value means layers left.
    /// ReqDestroyFrozenLevel sets it to -1 once all layers are broken; ReqFreezeBlock treats -1 as
    /// unfrozen, but ReqFreezeMagic only acts on 0.
    /// </summary>
    public int m_iFrozenLevel;
    public int m_iPollutionLevel;
    public CBoardManager.eItemId m_eItemId;
    public int m_iCollectionId;
    /// <summary>
    /// Set to true by CoDestroyBlock once the block level reaches 0, and CreateBlockItem refuses to
    /// run while it is true; the treasure-box conversion path clears it before calling
    /// CreateBlockItem.
    /// </summary>
    public bool m_bOnDestroying = false;
    public CBlockPiece m_ConnectBlockParent = null;
    public bool m_bHasChildBlocks = false;
    List<CBlockPiece> m_lstChildBlocks = null;
    public int m_iFScore;
    public int m_iMoveNext;
    /// <summary>
    /// Local grid position from CBoardManager.GetGridPos. Destroy code moves the base object back
    /// here before reading its world position, so effects appear on the cell even if the object was
    /// displaced.
    /// </summary>
    public Vector3 m_posBlockPiece;

    /// <summary>
    /// Builds a cell without data, so the type stays eStone with the default flags and no board
    /// counters change.
    /// </summary>
    public CBlockPiece(int iCol, int iRow)
    {
        m_iCol = iCol;
        m_iRow = iRow;
        m_bOnDestroying = false;
    }

    /// <summary>
    /// SetBlockData runs first; for a treasure item it already raises the board's
    /// LeftTreasureCount, so constructing a cell has that side effect.
    /// </summary>
    public CBlockPiece(int iBlockData, int iCol, int iRow)
    {
        SetBlockData(iBlockData);

        m_iCol = iCol;
        m_iRow = iRow;
        m_bOnDestroying = false;
        m_bHasChildBlocks = false;
    }

    /// <summary>
    /// Stores the countdown value and shows the matching digit sprite for 0 to 9; any other value
    /// leaves the previous digit visible. The assignment equal to m_iBlockNo_Start (the first one,
    /// made in CreateBlockPiece) returns before the tween. Any other value scales the number toward
    /// (1,1,1) over 0.35 s with an ease-out-back curve and then calls CBoardManager.SetScale1 on
    /// its transform.
    /// </summary>
    public int BlockNo
    {
        get { return m_iBlockNo; }
        set
        {
            m_iBlockNo = value;
            if (null != m_BlockNo)
            {
                switch (m_iBlockNo)
                {
                    case 0: m_BlockNo.SetSprite("font_play_countdown_0"); break;
                    case 1: m_BlockNo.SetSprite("font_play_countdown_1"); break;
                    case 2: m_BlockNo.SetSprite("font_play_countdown_2"); break;
                    case 3: m_BlockNo.SetSprite("font_play_countdown_3"); break;
                    case 4: m_BlockNo.SetSprite("font_play_countdown_4"); break;
                    case 5: m_BlockNo.SetSprite("font_play_countdown_5"); break;
                    case 6: m_BlockNo.SetSprite("font_play_countdown_6"); break;
                    case 7: m_BlockNo.SetSprite("font_play_countdown_7"); break;
                    case 8: m_BlockNo.SetSprite("font_play_countdown_8"); break;
                    case 9: m_BlockNo.SetSprite("font_play_countdown_9"); break;
                }
                if (m_iBlockNo == m_iBlockNo_Start)
                    return;

                LeanTween.scale(m_BlockNo.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.35f).setEase(LeanTweenType.easeOutBack).setOnComplete(CBoardManager.SetScale1, m_BlockNo.transform);
            }
        }
    }

    /// <summary>
    /// The flag is always stored, but the sprite changes only for coloured stones.
    /// </summary>
    public bool Selected
    {
        get { return m_bSelected; }
        set
        {
            m_bSelected = value;
            // Colour 0 is excluded because GetBlockSpriteName sets a selected sprite name only for
            // colours 1 to 5.
            if (eBlockType.eStone == m_eBlockType && 0 < m_iBlockColor)
            {
                if (m_bSelected)
                    m_BlockBase.SetSprite(m_strSelectedSpriteName);
                else
                    m_BlockBase.SetSprite(m_strSpriteName);
            }
        }
    }

    /// <summary>
    /// Derives IsDownable, IsBreakable, IsMoveable and, for spiders, HasObstacle from the type;
    /// types with no case leave every flag unchanged.
    /// </summary>
    public CBlockPiece.eBlockType BlockType
    {
        get { return m_eBlockType; }
        set
        {
            m_eBlockType = value;
            switch (m_eBlockType)
            {
                // Stone and item cells do not set IsMoveable here, but IsBreakable = true turns it
                // on through that setter.
                case eBlockType.eStone:
                case eBlockType.eItem:
                    IsDownable = true;
                    IsBreakable = true;
                    break;
                // IsMoveable = false must come after IsBreakable = true, because the IsBreakable
                // setter turns IsMoveable back on; swapping the two lines would leave iron, fog
                // and spider cells movable.
                case eBlockType.eIron:
                    IsDownable = true;
                    IsBreakable = true;
                    IsMoveable = false;
                    break;
                case eBlockType.eFog:
                    IsDownable = false;
                    IsBreakable = true;
                    IsMoveable = false;
                    break;
                case eBlockType.eSpider:
                    IsDownable = true;
                    IsBreakable = true;
                    IsMoveable = false;
                    HasObstacle = true;
                    break;
                // Glass treasure and all map pieces cannot be broken, so CoDestroyBlock stops
                // after removing their ice.
                case eBlockType.eTreasureGlass:
                    IsDownable = true;
                    IsBreakable = false;
                    IsMoveable = false;
                    break;
                case eBlockType.eTreasureFrozen:
                    IsDownable = true;
                    IsBreakable = true;
                    IsMoveable = false;
                    break;
                case eBlockType.eTreasureSet2_1:
                case eBlockType.eTreasureSet2_2:
                case eBlockType.eTreasureSet2_3:
                case eBlockType.eTreasureSet2_4:
                case eBlockType.eTreasureSet4_1:
                case eBlockType.eTreasureSet4_2:
                case eBlockType.eTreasureSet4_3:
                case eBlockType.eTreasureSet4_4:
                    IsDownable = true;
                    IsBreakable = false;
                    IsMoveable = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Setting true also forces IsMoveable to true; setting false leaves IsMoveable as it is.
    /// </summary>
    public bool IsBreakable
    {
        get { return m_bIsBreakable; }
        set
        {
            m_bIsBreakable = value;
            if (m_bIsBreakable)
                IsMoveable = true;
        }
    }

    /// <summary>
    /// Fills the cell from the level's block table. For an unknown id only m_iBlockData changes and
    /// every other field keeps its current value.
    /// </summary>
    public void SetBlockData(int iBlockData)
    {
        m_iBlockData = iBlockData;

        if (CLevelManager.Instance.m_mapBlockInfo.ContainsKey(iBlockData))
        {
            // Goes through the BlockType property so the movement and break flags are derived at
            // the same time.
            BlockType = (eBlockType)CLevelManager.Instance.m_mapBlockInfo[iBlockData].blockType;
            m_iColor = CLevelManager.Instance.m_mapBlockInfo[iBlockData].color;
            m_iBlockLevel = CLevelManager.Instance.m_mapBlockInfo[iBlockData].blockLevel;
            m_iFrozenLevel = CLevelManager.Instance.m_mapBlockInfo[iBlockData].frozenLevel;
            m_eItemId = (CBoardManager.eItemId)CLevelManager.Instance.m_mapBlockInfo[iBlockData].itemId;
            switch (m_eItemId)
            {
                case CBoardManager.eItemId.eTreasure:
                    CBoardManager.THIS.LeftTreasureCount++;
                    break;
                //CLevelManager와 CBoardManager의 eItemId 항목이 달라서 이작업을 해줌.
                //CLevelManager::BlockInfo::BlockInfo()
                case CBoardManager.eItemId.eCoin1:
                case CBoardManager.eItemId.eCoin2:
                case CBoardManager.eItemId.eCoin3:
                case CBoardManager.eItemId.eTreasureBox:
                    // After this reset a cell loaded with a coin or treasure-box id carries no
                    // item id, so CreateBlockPiece creates no item for it.
                    m_eItemId = CBoardManager.eItemId.eNull;
                    break;
            }
        }
    }

    //===================================================================================
    public void CreateBlockItem()
    {
        // Gives the cell its item. It returns early when the cell is already an item cell, already
        // has an item object, has no base sprite yet (CreateBlockPiece has not run) or is being
        // destroyed. It is called at the end of CreateBlockPiece and again by CoDestroyBlock when
        // an opened treasure box turns into an item cell.
        if (eBlockType.eItem == m_eBlockType || null != m_BlockItem || null == m_BlockBase || m_bOnDestroying)
            return;

        // Computed before the colourless check because GetBlockItemSpriteName also sets
        // HasBlockItem and HasObstacle, and for treasure rolls m_iCollectionId; a hidden item in a
        // treasure box therefore still flags the cell.
        m_strItemSpriteName = GetBlockItemSpriteName();

        // A colourless stone is a closed treasure box; its item stays hidden until CoDestroyBlock
        // gives the cell a colour and calls this again.
        if (eBlockType.eStone == m_eBlockType && 0 == m_iBlockColor)
        {
            // only empty space
            return;
        }
        else
        {
            // Food and tool items turn the cell itself into the item. The type is written
            // directly, so the flags set earlier stay in place, and the base sprite is replaced by
            // the item sprite with a pooled backlight behind it. Both board block counts are
            // decremented, undoing the startup increment CreateBlockPiece made for this cell.
            switch (m_eItemId)	// item type
            {
                case CBoardManager.eItemId.eFood:
                case CBoardManager.eItemId.eToolDrillH:
                case CBoardManager.eItemId.eToolDrillV:
                case CBoardManager.eItemId.eToolDynamite:
                case CBoardManager.eItemId.eToolBomb:
                case CBoardManager.eItemId.eToolFireBomb:
                case CBoardManager.eItemId.eToolFan:
                    {
                        m_eBlockType = eBlockType.eItem;
                        // Keeps the resolved colour in m_iColor, where the dynamite sprite and its
                        // board action read it. For example, a random stone with m_iColor 13 that
                        // rolled colour 2 gets m_iColor 2, and its sprite becomes
                        // Block_magic_wind_2.
                        m_iColor = m_iBlockColor;
                        m_iBlockColor = 0;
                        // The name is computed again because the dynamite sprite depends on
                        // m_iColor, which the line above has just changed.
                        m_strItemSpriteName = GetBlockItemSpriteName();
                        m_strSpriteName = m_strItemSpriteName;
                        m_BlockBase.SetSprite(m_strItemSpriteName);

                        if (null == m_ItemBacklight)
                        {
                            // Spawned from the Effect pool under the CBlockBase object at z -1;
                            // ReqRemoveBlock and CoDestroyBlock detach it and return it to the
                            // pool.
                            m_ItemBacklight = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_ItemBacklight, m_CBlockBase.transform);
                            m_ItemBacklight.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                        }

                        CBoardManager.THIS.m_iBlockCount_Startup--;
                        CBoardManager.THIS.m_iBlockCount_Now--;

                        return;
                    }
                case CBoardManager.eItemId.eObstacleGear_0:
                case CBoardManager.eItemId.eObstacleGear_1:
                case CBoardManager.eItemId.eObstacleGear_2:
                    {
                        // Gears use a separate clockwork prefab whose CClockwork component is kept
                        // for the obstacle turns.
                        m_BlockItem = Object.Instantiate(CBoardManager.THIS.m_BlockClockwork);
                        m_Clockwork = m_BlockItem.GetComponent<CClockwork>();
                    }
                    break;
                default:
                    {
                        // Any other item id, such as treasure, gold or an ice maker, uses the
                        // generic item prefab showing the resolved item sprite; ids with no sprite
                        // name get an empty name.
                        m_BlockItem = Object.Instantiate(CBoardManager.THIS.m_BlockItem);
                        m_BlockItem.GetComponent<tk2dSprite>().SetSprite(m_strItemSpriteName);
                    }
                    break;
            }

            // The item object is parented to the base sprite so it moves with the cell. It draws
            // at sortingOrder + 2, above the base and below the ice overlay at + 3.
            m_BlockItem.transform.parent = m_BlockBase.transform;
            m_BlockItem.transform.localPosition = Vector3.zero;

            Renderer renderItem = m_BlockItem.GetComponent<Renderer>();
            renderItem.sortingOrder = m_iSortingOrder + 2;

            // Only the item object is rotated to face the ice maker's direction.
            // ReqAfterMoveObstacleWork targets column - 1 for _1, row + 1 for _2, column + 1 for
            // _3 and row - 1 for _4.
            switch (m_eItemId)
            {
                case CBoardManager.eItemId.eObstacleIceMaker_0:
                    m_BlockItem.transform.localEulerAngles = new Vector3(0, 0, 90.0f);//Left
                    break;
                case CBoardManager.eItemId.eObstacleIceMaker_1:
                    m_BlockItem.transform.localEulerAngles = new Vector3(0, 0, 90.0f);//Left
                    break;
                case CBoardManager.eItemId.eObstacleIceMaker_2:
                    break;
                case CBoardManager.eItemId.eObstacleIceMaker_3:
                    m_BlockItem.transform.localEulerAngles = new Vector3(0, 0, -90.0f);//Right
                    break;
                case CBoardManager.eItemId.eObstacleIceMaker_4:
                    m_BlockItem.transform.localEulerAngles = new Vector3(0, 0, -180.0f);//Top
                    break;
            }
        }
    }

    //===================================================================================
    public void CreateBlockPiece()
    {
        // Must run after SetBlockData and after m_iSortingOrder is set, because it reads the type,
        // colour, levels, item id and order and needs CBoardManager.THIS with its level board.
        m_posBlockPiece = CBoardManager.THIS.GetGridPos(m_iCol, m_iRow);
        // Decorations get only a sprite from m_DecoSprite[0]: no collider, no CBlockBase and no
        // block count. m_CBlockBase therefore stays null, and the Req methods that check it return
        // early for decorations.
        if (eBlockType.eDecoration == BlockType)//Deco
        {
            GameObject goDeco = Object.Instantiate(CBoardManager.THIS.m_DecoSprite[0]);
            m_BlockBase = goDeco.GetComponent<tk2dSprite>();
            m_BlockBase.transform.parent = CBoardManager.THIS.m_LevelBoard.transform;

            m_strSpriteName = GetBlockSpriteName();
            m_BlockBase.SetSprite(m_strSpriteName);

            // Decoration ids 2, 5, 14, 17 and 20 shift right by 0.068359 and ids 3, 6, 15, 18 and
            // 21 by twice that (0.136718); the vertical ids 8 to 31 listed shift down by the same
            // two amounts. Other ids stay on the grid position.
            switch (m_iColor)
            {
                case 2:   //hor_stone02
                case 5:   //hor_stone05
                case 14:  //hor_brick02
                case 17:  //hor_ice02
                case 20:  //hor_log02
                    m_posBlockPiece.x += 0.068359f;
                    break;
                case 3:   //hor_stone03
                case 6:   //hor_stone06
                case 15:  //hor_brick03
                case 18:  //hor_ice03
                case 21:  //hor_log03
                    m_posBlockPiece.x += 0.136718f;
                    break;
                case 8:   //ver_stone02
                case 11:  //ver_stone05
                case 24:  //ver_brick02
                case 27:  //ver_log02
                case 30:  //ver_totem02
                    m_posBlockPiece.y -= 0.068359f;
                    break;
                case 9:   //ver_stone03
                case 12:  //ver_stone06
                case 25:  //ver_brick03
                case 28:  //ver_log03
                case 31:  //ver_totem03
                    m_posBlockPiece.y -= 0.136718f;
                    break;
            }
            m_BlockBase.transform.localPosition = m_posBlockPiece;
        }
        else
        {
            // Fog cells are not added to the startup block count.
            if (eBlockType.eFog != BlockType)
                CBoardManager.THIS.m_iBlockCount_Startup++;

            // Defaults for the ice overlay; the frozen-level switch below replaces the first name
            // for levels 1 to 5.
            m_strFrozenSpriteName = "Block_Frozen_1";
            m_strMagicFrozenSpriteName = "Block_Frozen_Magic";

            GameObject goBlockBase = Object.Instantiate(CBoardManager.THIS.m_BlockBase);
            m_BlockBase = goBlockBase.GetComponent<tk2dSprite>();
            m_BlockBase.transform.parent = CBoardManager.THIS.m_LevelBoard.transform;
            m_BlockBase.transform.localPosition = m_posBlockPiece;

            // GetBlockSpriteName must run before anything reads m_iBlockColor, because it resolves
            // that colour (randomly for m_iColor above 10) and sets the selected and collection
            // sprite names.
            m_strSpriteName = GetBlockSpriteName();
            m_strItemSpriteName = GetBlockItemSpriteName();
            // The block prefab may lack these components. tk2dUIItem and BoxCollider2D make the
            // cell clickable, and CBlockBase is the MonoBehaviour side that gets the back
            // reference.
            if (null == m_BlockBase.GetComponent<tk2dUIItem>())
                goBlockBase.AddComponent<tk2dUIItem>();

            if (null == m_BlockBase.GetComponent<BoxCollider2D>())
                goBlockBase.AddComponent<BoxCollider2D>();

            if (null == m_BlockBase.GetComponent<CBlockBase>())
                goBlockBase.AddComponent<CBlockBase>();

            m_CBlockBase = goBlockBase.GetComponent<CBlockBase>();
            m_CBlockBase.m_CBlockPiece = this;
            Renderer renderBase = m_CBlockBase.GetComponent<Renderer>();
            renderBase.sortingOrder = m_iSortingOrder;

            // For map pieces the set sprite and collection name were already chosen by
            // GetBlockSpriteName from the item id, so clearing m_eItemId afterwards keeps those
            // names and stops CreateBlockItem from being called at the end.
            bool bSetTreasureMapBackLight = false;
            switch (BlockType)
            {
                case CBlockPiece.eBlockType.eTreasureSet2_1:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_21++;

                        // The +999 keeps map pieces above every neighbouring cell and its
                        // overlays. It must happen before the order is applied to the renderer
                        // again below.
                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet2_2:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_22++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet2_3:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_23++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet2_4:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_24++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet4_1:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_41++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet4_2:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_42++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet4_3:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_43++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
                case CBlockPiece.eBlockType.eTreasureSet4_4:
                    {
                        bSetTreasureMapBackLight = true;
                        m_eItemId = CBoardManager.eItemId.eNull;
                        m_BlockBase.SetSprite("Block_Treasuremap_1");
                        CBoardManager.THIS.LeftTreasureSetCount_44++;

                        m_iSortingOrder += 999;
                        CBoardManager.THIS.m_lstTreasureSet.Add(this);
                        break;
                    }
            }

            // The backlight sits under the CBlockBase object, and the base renderer gets its order
            // again so the +999 added above takes effect; renderBase and this renderer both come
            // from goBlockBase.
            if (bSetTreasureMapBackLight)
            {
                if (null == m_ItemBacklight)
                {
                    m_ItemBacklight = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_TreasureMapBacklight, m_CBlockBase.transform);
                    m_ItemBacklight.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                }

                Renderer renderTreasureMap = m_BlockBase.GetComponent<Renderer>();
                renderTreasureMap.sortingOrder = m_iSortingOrder;
            }

            // Fog draws 99 orders above its base value, and the renderer is updated to match.
            if (eBlockType.eFog == BlockType)
            {
                m_BlockBase.SetSprite(m_strSpriteName);
                m_iSortingOrder += 99;
                renderBase.sortingOrder = m_iSortingOrder;
            }
            else if (eBlockType.eSpider == BlockType)
            {
                m_BlockBase.SetSprite(m_strSpriteName);

                // The countdown digit is a child of the base sprite, offset by (0.04, -0.04).
                GameObject goBlockNo = Object.Instantiate(CBoardManager.THIS.m_pfBlockNo);
                m_BlockNo = goBlockNo.GetComponent<tk2dSprite>();
                m_BlockNo.transform.parent = m_BlockBase.transform;
                m_BlockNo.transform.localPosition = new Vector3(0.04f, -0.04f, 0.0f);

                // Spiders reuse the data's frozen level as their countdown start and clear it, so
                // they get no ice overlay. For example, frozen level 3 sets m_iBlockNo_Start to 3,
                // and BlockNo = 3 shows the digit 3 without a tween.
                m_iBlockNo_Start = m_iFrozenLevel;
                m_iFrozenLevel = 0;
                this.BlockNo = m_iBlockNo_Start;
            }
            else if (eBlockType.eIron == BlockType)
            {
                m_BlockBase.SetSprite(m_strSpriteName);
            }
            else if (eBlockType.eStone == BlockType)
            {
                //100% 보물상자에서 시작하는 블록의 최종 클릭 후 아이템 종류를 선결정 할 수 없음
                //그래서 블록에 BlockColor를 설정 할 수 없고 스프라이트 이름도 결정 할 수 없음
                //하지만 배경으로 사용되는 블록은 BlockColor가 0이어서 스프라이트 이름을 Block_Treasurebox_1로 대신 결정함
                //클릭해서 소멸되는 시점에 기존 Block_null 대신 Block_Treasurebox_1을 재설정
                if (0 == m_iBlockColor)
                {
                    // IsMoveable is turned off here because the BlockType setter made it true for
                    // stones.
                    m_BlockBase.SetSprite("Block_Treasurebox_1");
                    IsMoveable = false;
                }
                else
                    m_BlockBase.SetSprite(m_strSpriteName);
            }

            // Ice overlay for frozen cells. Levels above 5 keep the Block_Frozen_1 default, and
            // the overlay draws at sortingOrder + 3.
            if (1 <= m_iFrozenLevel && null == m_FrozenLevel)
            {
                GameObject goFroze = Object.Instantiate(CBoardManager.THIS.m_BlockFrozen);
                m_FrozenLevel = goFroze.GetComponent<tk2dSprite>();

                switch (m_iFrozenLevel)
                {
                    case 1: m_strFrozenSpriteName = "Block_Frozen_1"; break;
                    case 2: m_strFrozenSpriteName = "Block_Frozen_2"; break;
                    case 3: m_strFrozenSpriteName = "Block_Frozen_3"; break;
                    case 4: m_strFrozenSpriteName = "Block_Frozen_4"; break;
                    case 5: m_strFrozenSpriteName = "Block_Frozen_5"; break;
                }
                m_FrozenLevel.SetSprite(m_strFrozenSpriteName);
                goFroze.transform.parent = m_BlockBase.transform;
                goFroze.transform.localPosition = Vector3.zero;
                Renderer renderFroze = goFroze.GetComponent<Renderer>();
                renderFroze.sortingOrder = m_iSortingOrder + 3;
            }
        }

        // Only cells whose item id is positive get an item; map pieces have already had their id
        // cleared.
        if (0 < (int)m_eItemId)
            CreateBlockItem();
    }

    //===================================================================================
    public string GetCombinedBlockSpriteName(int iType)
    {
        // The result depends only on m_iBlockColor: colours 1 to 5 give Block_N_4 and anything
        // else gives an empty string.
        string strSpriteName = string.Empty;

        switch (m_iBlockColor)
        {
            case 1: strSpriteName = "Block_1_4"; break;
            case 2: strSpriteName = "Block_2_4"; break;
            case 3: strSpriteName = "Block_3_4"; break;
            case 4: strSpriteName = "Block_4_4"; break;
            case 5: strSpriteName = "Block_5_4"; break;
        }
        return strSpriteName;
    }

    //===================================================================================
    public string GetBlockSpriteName()
    {
        // Returns the base sprite name and changes state as it goes. For stones it sets
        // m_iBlockColor, so a random stone gets a new colour each time this runs. It also clears
        // the colour of fog and spider cells and fills the selected or collection sprite names.
        // Unlisted types and values give an empty string.
        string strSpriteName = string.Empty;

        switch (BlockType)
        {
            case eBlockType.eStone:
                {
                    // Colours above 10 pick a random colour from 1 to m_iColor - 10. For example,
                    // 13 gives Random.Range(1, 4), which is 1, 2 or 3 because the upper bound is
                    // exclusive.
                    if (10 < m_iColor)
                    {
                        //10보다 큰 색블록은 블록수 내에서 임의클릭됨
                        m_iBlockColor = m_iColor - 10;
                        m_iBlockColor = Random.Range(1, m_iBlockColor + 1);
                    }
                    else
                        m_iBlockColor = m_iColor;

                    switch (m_iBlockColor)
                    {
                        case 0: strSpriteName = "Block_null"; break;
                        case 1:
                            strSpriteName = "Block_1_1";
                            m_strSelectedSpriteName = "Block_light_1";
                            break;
                        case 2:
                            strSpriteName = "Block_2_1";
                            m_strSelectedSpriteName = "Block_light_2";
                            break;
                        case 3:
                            strSpriteName = "Block_3_1";
                            m_strSelectedSpriteName = "Block_light_3";
                            break;
                        case 4:
                            strSpriteName = "Block_4_1";
                            m_strSelectedSpriteName = "Block_light_4";
                            break;
                        case 5:
                            strSpriteName = "Block_5_1";
                            m_strSelectedSpriteName = "Block_light_5";
                            break;
                    }
                }
                break;
            case eBlockType.eIron:
                {
                    switch (m_iBlockLevel)
                    {
                        case 1: strSpriteName = "Iron_1"; break;
                        case 2: strSpriteName = "Iron_2"; break;
                        case 3: strSpriteName = "Iron_3"; break;
                        case 4: strSpriteName = "Iron_4"; break;
                        case 5: strSpriteName = "Iron_5"; break;
                    }
                }
                break;
            // Fog and spider cells are colourless, and any level above 1 uses the second sprite.
            case eBlockType.eFog:
                {
                    m_iBlockColor = 0;
                    if (1 < m_iBlockLevel)
                        strSpriteName = "Block_Fog_2";
                    else
                        strSpriteName = "Block_Fog_1";

                }
                break;
            case eBlockType.eSpider:
                {
                    m_iBlockColor = 0;
                    if (1 < m_iBlockLevel)
                        strSpriteName = "Block_Spider_2";
                    else
                        strSpriteName = "Block_Spider_1";
                }
                break;
            case eBlockType.eTreasureSet2_1:
            case eBlockType.eTreasureSet2_2:
            case eBlockType.eTreasureSet2_3:
            case eBlockType.eTreasureSet2_4:
            case eBlockType.eTreasureSet4_1:
            case eBlockType.eTreasureSet4_2:
            case eBlockType.eTreasureSet4_3:
            case eBlockType.eTreasureSet4_4:
                {
                    // Each map-piece item id picks its own piece sprite and the collection sprite
                    // shared by its set.
                    switch (m_eItemId)
                    {
                        case CBoardManager.eItemId.eTreasureSet2011:
                            strSpriteName = "set_2_01_1";
                            m_strCollectionSpriteName = "set_2_01";
                            break;
                        case CBoardManager.eItemId.eTreasureSet2012:
                            strSpriteName = "set_2_01_2";
                            m_strCollectionSpriteName = "set_2_01";
                            break;
                        case CBoardManager.eItemId.eTreasureSet2023:
                            strSpriteName = "set_2_02_3";
                            m_strCollectionSpriteName = "set_2_02";
                            break;
                        case CBoardManager.eItemId.eTreasureSet2024:
                            strSpriteName = "set_2_02_4";
                            m_strCollectionSpriteName = "set_2_02";
                            break;
                        case CBoardManager.eItemId.eTreasureSet4011:
                            strSpriteName = "set_4_01_1";
                            m_strCollectionSpriteName = "set_4_01";
                            break;
                        case CBoardManager.eItemId.eTreasureSet4012:
                            strSpriteName = "set_4_01_2";
                            m_strCollectionSpriteName = "set_4_01";
                            break;
                        case CBoardManager.eItemId.eTreasureSet4013:
                            strSpriteName = "set_4_01_3";
                            m_strCollectionSpriteName = "set_4_01";
                            break;
                        case CBoardManager.eItemId.eTreasureSet4014:
                            strSpriteName = "set_4_01_4";
                            m_strCollectionSpriteName = "set_4_01";
                            break;
                    }
                }
                break;
            case eBlockType.eDecoration:
                {
                    // Ids 1 to 32 map to decoration sprites; ids outside the list give an empty
                    // name.
                    switch (m_iColor)
                    {
                        case 0: strSpriteName = "Deco_null"; break;
                        case 1: strSpriteName = "hor_stone01"; break;//돌길
                        case 2: strSpriteName = "hor_stone02"; break;
                        case 3: strSpriteName = "hor_stone03"; break;
                        case 4: strSpriteName = "hor_stone04"; break;
                        case 5: strSpriteName = "hor_stone05"; break;
                        case 6: strSpriteName = "hor_stone06"; break;
                        case 7: strSpriteName = "ver_stone01"; break;
                        case 8: strSpriteName = "ver_stone02"; break;
                        case 9: strSpriteName = "ver_stone03"; break;
                        case 10: strSpriteName = "ver_stone04"; break;
                        case 11: strSpriteName = "ver_stone05"; break;
                        case 12: strSpriteName = "ver_stone06"; break;
                        case 13: strSpriteName = "hor_brick01"; break;//벽돌
                        case 14: strSpriteName = "hor_brick02"; break;
                        case 15: strSpriteName = "hor_brick03"; break;
                        case 16: strSpriteName = "hor_ice01"; break;//빙판길
                        case 17: strSpriteName = "hor_ice02"; break;
                        case 18: strSpriteName = "hor_ice03"; break;
                        case 19: strSpriteName = "hor_log01"; break;//통나무
                        case 20: strSpriteName = "hor_log02"; break;
                        case 21: strSpriteName = "hor_log03"; break;
                        case 22: strSpriteName = "hor_oak01"; break;
                        case 23: strSpriteName = "ver_brick01"; break;
                        case 24: strSpriteName = "ver_brick02"; break;
                        case 25: strSpriteName = "ver_brick03"; break;
                        case 26: strSpriteName = "ver_log01"; break;
                        case 27: strSpriteName = "ver_log02"; break;
                        case 28: strSpriteName = "ver_log03"; break;
                        case 29: strSpriteName = "ver_totem01"; break;
                        case 30: strSpriteName = "ver_totem02"; break;
                        case 31: strSpriteName = "ver_totem03"; break;
                        case 32: strSpriteName = "ver_oak01"; break;
                    }
                }
                break;
        }

        return strSpriteName;
    }

    //===================================================================================
    public string GetBlockBrokenSpriteName()
    {
        // Only iron cells and decoration ids 1 and 1001 have a broken sprite; every other cell
        // gives an empty string.
        string strSpriteName = string.Empty;

        switch (BlockType)
        {
            case eBlockType.eIron:
                strSpriteName = "Iron_Broken";
                break;
            case eBlockType.eDecoration:
                {
                    switch (m_iColor)
                    {
                        case 1: strSpriteName = "hor_stone01"; break;//돌길
                        case 1001: strSpriteName = "hor_stone01"; break;//돌길
                    }
                }
                break;
        }

        return strSpriteName;
    }

    //===================================================================================
    public string GetBlockItemSpriteName()
    {
        // Returns the item sprite name and sets HasBlockItem or HasObstacle for the ids that have
        // a case; it never clears either flag. eKey and eToolFireBomb give an empty name and no
        // flag, and eCoin1 sets the flag but gives an empty name.
        string strSpriteName = string.Empty;

        switch (m_eItemId)
        {
            case CBoardManager.eItemId.eTreasure:
                // Random.Range with int bounds excludes 1003, so the id is 1000, 1001 or 1002. All
                // three give the same sprites, so only m_iCollectionId differs, and it is rolled
                // again on every call.
                m_iCollectionId = UnityEngine.Random.Range(1000, 1003);
                switch (m_iCollectionId)
                {
                    case 1000: strSpriteName = "BlockItem_Treasure_01"; m_strCollectionSpriteName = "treasure_01"; break;
                    case 1001: strSpriteName = "BlockItem_Treasure_01"; m_strCollectionSpriteName = "treasure_01"; break;
                    case 1002: strSpriteName = "BlockItem_Treasure_01"; m_strCollectionSpriteName = "treasure_01"; break;
                }
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eGold:
                strSpriteName = "BlockItem_Gold";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eFood:
                strSpriteName = "Block_magic_move_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eEnergy:
                strSpriteName = "BlockItem_Energy_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eTreasureBox:
                strSpriteName = "BlockItem_TreasureBox_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eKey:
                break;
            case CBoardManager.eItemId.eToolDrillH:
                strSpriteName = "Block_magic_light_h_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eToolDrillV:
                strSpriteName = "Block_magic_light_v_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eToolDynamite:
                {
                    // The dynamite sprite follows m_iColor, and any colour outside 1 to 5 falls
                    // back to the first sprite.
                    switch (m_iColor)
                    {
                        case 1: strSpriteName = "Block_magic_wind_1"; break;
                        case 2: strSpriteName = "Block_magic_wind_2"; break;
                        case 3: strSpriteName = "Block_magic_wind_3"; break;
                        case 4: strSpriteName = "Block_magic_wind_4"; break;
                        case 5: strSpriteName = "Block_magic_wind_5"; break;
                        default: strSpriteName = "Block_magic_wind_1"; break;
                    }
                    HasBlockItem = true;
                }
                break;
            case CBoardManager.eItemId.eToolBomb:
                strSpriteName = "Block_magic_fire_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eToolFireBomb:
                break;
            case CBoardManager.eItemId.eToolFan:
                strSpriteName = "BlockItem_Fan_1";
                HasBlockItem = true;
                break;
            case CBoardManager.eItemId.eCoin1:
                HasBlockItem = true;
                break;

            case CBoardManager.eItemId.eObstacleGear_0:
                strSpriteName = "Obstacle_Gear_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleGear_1:
                strSpriteName = "Obstacle_Gear_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleGear_2:
                strSpriteName = "Obstacle_Gear_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleIceMaker_0:
                strSpriteName = "Obstacle_IceMaker_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleIceMaker_1:
                strSpriteName = "Obstacle_IceMaker_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleIceMaker_2:
                strSpriteName = "Obstacle_IceMaker_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleIceMaker_3:
                strSpriteName = "Obstacle_IceMaker_1";
                HasObstacle = true;
                break;
            case CBoardManager.eItemId.eObstacleIceMaker_4:
                strSpriteName = "Obstacle_IceMaker_1";
                HasObstacle = true;
                break;
        }
        return strSpriteName;
    }

    //===================================================================================
    // act
    public void ReqFreezeBlock()
    {
        // Adds one ice layer to a built cell that has none; a cell at -1 after its ice broke can
        // be frozen again. An overlay that was hidden earlier is reused and shown again instead of
        // being created twice.
        if (null == m_CBlockBase || 0 < m_iFrozenLevel)
            return;

        m_iFrozenLevel = 1;
        m_strFrozenSpriteName = "Block_Frozen_1";

        if (null == m_FrozenLevel)
        {
            GameObject goFroze = Object.Instantiate(CBoardManager.THIS.m_BlockFrozen);
            m_FrozenLevel = goFroze.GetComponent<tk2dSprite>();
            m_FrozenLevel.transform.parent = m_BlockBase.transform;
            m_FrozenLevel.transform.localPosition = Vector3.zero;
            Renderer renderFroze = m_FrozenLevel.GetComponent<Renderer>();
            renderFroze.sortingOrder = m_iSortingOrder + 3;
        }
        else
        {
            if (false == m_FrozenLevel.gameObject.activeSelf)
                m_FrozenLevel.gameObject.SetActive(true);
        }
        m_FrozenLevel.SetSprite(m_strFrozenSpriteName);
    }

    //===================================================================================
    public void ReqPolluteBlock()
    {
        // Marks a built cell as polluted once and creates its overlay at sortingOrder + 4;
        // CoDestroyBlock hides that overlay when the cell is destroyed.
        if (null == m_CBlockBase || 0 < m_iPollutionLevel)
            return;

        m_iPollutionLevel = 1;

        if (null == m_BlockPollution)
        {
            GameObject goPolluted = Object.Instantiate(CBoardManager.THIS.m_BlockPollution);
            m_BlockPollution = goPolluted.GetComponent<tk2dSprite>();
            m_BlockPollution.transform.parent = m_BlockBase.transform;
            m_BlockPollution.transform.localPosition = Vector3.zero;
            Renderer renderPollute = m_BlockPollution.GetComponent<Renderer>();
            renderPollute.sortingOrder = m_iSortingOrder + 4;
        }
    }

    //===================================================================================
    public void ReqRemoveBlock()
    {
        // The backlight is detached and returned to the pool before CBlockBase handles the
        // removal, so it does not stay a child of the block's object.
        if (null == m_CBlockBase)
            return;

        if (null != m_ItemBacklight)
        {
            m_ItemBacklight.SetParent(null);
            PoolManager.Pools["Effect"].Despawn(m_ItemBacklight);
            m_ItemBacklight = null;
        }

        m_CBlockBase.ReqRemoveBlock();
    }

    //===================================================================================
    public void ReqDumpBlock(bool bForce = false, bool bShow = true)
    {
        // Does nothing for cells without a CBlockBase, such as decorations; otherwise it passes
        // both flags through to CBlockBase.
        if (null == m_CBlockBase)
            return;

        m_CBlockBase.ReqDumpBlock(bForce, bShow);
    }

    //===================================================================================
    public void ShowCompleted(bool bShow, int iType = 0)
    {
        // An existing effect is shown or hidden again. Otherwise iType 1 to 4 spawns
        // m_fxBlockShine[iType - 1] at a local offset of 0 or 0.068359 on x and y, converted to
        // world space and parented to the base sprite. Any other iType spawns nothing.
        if (false == bShow)
        {
            if (null != m_BlockEffect)
                m_BlockEffect.gameObject.SetActive(false);
        }
        else
        {
            if (null != m_BlockEffect)
                m_BlockEffect.gameObject.SetActive(true);
            else
            {
                Vector3 posEffect;
                switch (iType)
                {
                    case 1:
                        {
                            posEffect = Vector3.zero;
                            posEffect = m_BlockBase.transform.TransformPoint(posEffect);
                            m_BlockEffect = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxBlockShine[0], posEffect, Quaternion.identity, m_BlockBase.transform);
                            break;
                        }
                    case 2:
                        {
                            posEffect = new Vector3(0.068359f, 0.0f);
                            posEffect = m_BlockBase.transform.TransformPoint(posEffect);
                            m_BlockEffect = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxBlockShine[1], posEffect, Quaternion.identity, m_BlockBase.transform);
                            break;
                        }
                    case 3:
                        {
                            posEffect = new Vector3(0.0f, 0.068359f);
                            posEffect = m_BlockBase.transform.TransformPoint(posEffect);
                            m_BlockEffect = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxBlockShine[2], posEffect, Quaternion.identity, m_BlockBase.transform);
                            break;
                        }
                    case 4:
                        {
                            posEffect = new Vector3(0.068359f, 0.068359f);
                            posEffect = m_BlockBase.transform.TransformPoint(posEffect);
                            m_BlockEffect = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxBlockShine[3], posEffect, Quaternion.identity, m_BlockBase.transform);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that applies iLevel hits to the cell. Ice takes the hits first. The rest lowers
    /// the block level, and a cell left at level 0 grants its item and is destroyed. Because of the
    /// waits inside, callers start it through CBoardManager, as ReqDestroyNoColorBlock does.
    /// </summary>
    public IEnumerator CoDestroyBlock(int iLevel = 1)
    {
        bool bDestroy = false;

        int iLevelLeft = iLevel;
        // Ice takes the hits first. With iLevel 1 and ice 2, iLevelLeft becomes -1 and only one
        // ice layer breaks. With iLevel 3 and ice 1, the ice ends at -1 and 2 levels are left for
        // the block. ReqDestroyFrozenLevel receives the full iLevel.
        if (0 < iLevelLeft && 0 < m_iFrozenLevel)
        {
            iLevelLeft -= m_iFrozenLevel;
            ReqDestroyFrozenLevel(iLevel);
        }

        // Glass treasure and map pieces lose only their ice.
        if (false == IsBreakable)
        {
            yield break;
        }
        else
        {
            if (0 < iLevelLeft)
            {
                // The level is clamped at 0. A hit counts as landing on the block only when some
                // damage is left and the cell still has its CBlockBase.
                m_iBlockLevel -= iLevelLeft;

                if (0 > m_iBlockLevel)
                {
                    m_iBlockLevel = 0;
                }

                if (null != m_CBlockBase)
                {
                    bDestroy = true;
                }
            }
        }

        if (bDestroy)
        {
            if (null == m_CBlockBase)
            {
                yield break;
            }

            // This counter is raised before any delay, so the board knows an item is in flight.
            // Each grant branch lowers it again, never below 0. A cell that survives the hit
            // grants nothing yet, so it is not raised.
            if (HasBlockItem && 0 == m_iBlockLevel)
            {
                switch (m_eItemId)
                {
                    case CBoardManager.eItemId.eTreasure:
                        CBoardManager.THIS.m_iOnGetItems++;
                        break;
                    case CBoardManager.eItemId.eFood:
                        if (eBlockType.eItem == BlockType)
                            CBoardManager.THIS.m_iOnGetItems++;
                        break;
                }
            }

            // The hit effect plays for every hit that lands, whether or not the cell survives.
            m_CBlockBase.ReqShowHitEffect();

            if (0 < m_iBlockLevel)
            {
                // A surviving iron, fog or spider cell is repainted for its remaining level, and
                // each of these branches clears m_bOnDestroying and ends the coroutine.
                if (eBlockType.eIron == BlockType)
                {
                    switch (m_iBlockLevel)
                    {
                        case 1:
                            m_BlockBase.SetSprite("Iron_1");
                            break;
                        case 2:
                            m_BlockBase.SetSprite("Iron_2");
                            break;
                        case 3:
                            m_BlockBase.SetSprite("Iron_3");
                            break;
                        case 4:
                            m_BlockBase.SetSprite("Iron_4");
                            break;
                        case 5:
                            m_BlockBase.SetSprite("Iron_5");
                            break;
                    }
                    m_bOnDestroying = false;
                    yield break;
                }
                else if (eBlockType.eFog == BlockType)
                {
                    switch (m_iBlockLevel)
                    {
                        case 1:
                            m_BlockBase.SetSprite("Block_Fog_1");
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                            m_BlockBase.SetSprite("Block_Fog_2");
                            break;
                    }
                    m_bOnDestroying = false;
                    yield break;
                }
                else if (eBlockType.eSpider == BlockType)
                {
                    switch (m_iBlockLevel)
                    {
                        case 1:
                            m_BlockBase.SetSprite("Block_Spider_1");
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                            m_BlockBase.SetSprite("Block_Spider_2");
                            break;
                    }
                    m_bOnDestroying = false;
                    yield break;
                }
                else if (0 == m_iBlockColor)
                {
                    // Colourless cells that survive, such as treasure boxes and item cells, end
                    // here without splash damage.
                    m_bOnDestroying = false;
                    yield break;
                }

                // Only a coloured cell that survives the hit reaches this line and splashes damage
                // onto its neighbours.
                CBoardManager.THIS.ReqSplashDamages(m_iCol, m_iRow);
                m_bOnDestroying = false;
            }
            else
            {
                Vector3 pos = Vector3.zero;
                // From here on the cell is being destroyed, so CreateBlockItem refuses to run
                // unless the treasure-box conversion below clears the flag first.
                m_bOnDestroying = true;

                // A colourless stone is an opened treasure box. The opening effect spawns at the
                // cell's world position, and the sprite switches to _2 for treasure or _3 for
                // anything else.
                if (eBlockType.eStone == m_eBlockType && 0 == m_iBlockColor && null != m_CBlockBase)
                {
                    if (m_CBlockBase.transform.localPosition != m_posBlockPiece)
                        m_CBlockBase.transform.localPosition = m_posBlockPiece;

                    pos = m_CBlockBase.transform.position;
                    PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxOpenTreasureBox, pos, Quaternion.identity, CBoardManager.THIS.m_LevelBoard.transform);

                    if (CBoardManager.eItemId.eTreasure == m_eItemId)
                    {
                        m_BlockBase.SetSprite("Block_Treasurebox_2");
                    }
                    else
                    {
                        m_BlockBase.SetSprite("Block_Treasurebox_3");

                        if (HasBlockItem)
                        {
                            bool bNeedToChange = false;

                            switch (m_eItemId)
                            {
                                case CBoardManager.eItemId.eFood:
                                case CBoardManager.eItemId.eToolDrillH:
                                case CBoardManager.eItemId.eToolDrillV:
                                case CBoardManager.eItemId.eToolDynamite:
                                case CBoardManager.eItemId.eToolBomb:
                                    bNeedToChange = true;
                                    break;
                            }

                            // A food, drill, dynamite or bomb item revives the cell as a coloured
                            // item cell: level 1, movable, and a colour from Random.Range(1, 5),
                            // which is 1 to 4. CreateBlockItem then turns it into an eItem cell,
                            // and gravity runs without delay. The coroutine ends without
                            // destroying anything; a fan is not on the list, so it follows the
                            // destroy path.
                            if (bNeedToChange)
                            {
                                m_bOnDestroying = false;

                                m_iBlockLevel = 1;
                                IsMoveable = true;
                                m_iBlockColor = Random.Range(1, 5);
                                CreateBlockItem();
                                CBoardManager.THIS.ReqGravityWork(true, 0.0f);
                                yield break;
                            }
                        }
                        else
                        {
                            // An empty box waits 0.4 s, and every opened box waits another 0.1 s
                            // before the cell is removed.
                            yield return new WaitForSeconds(0.4f);
                        }
                    }
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    // An ordinary cell is moved back to its grid position for the effect position.
                    // Only a coloured cell splashes its neighbours, and the base and pollution
                    // renderers are hidden until the object is destroyed below.
                    if (null != m_CBlockBase)
                    {
                        if (m_CBlockBase.transform.localPosition != m_posBlockPiece)
                            m_CBlockBase.transform.localPosition = m_posBlockPiece;

                        pos = m_CBlockBase.transform.position;
                    }
                    if (0 != m_iBlockColor)
                        CBoardManager.THIS.ReqSplashDamages(m_iCol, m_iRow);

                    if (null != m_BlockPollution)
                    {
                        var render_Pollution = m_BlockPollution.GetComponent<Renderer>();
                        render_Pollution.enabled = false;
                    }

                    var render_Base = m_BlockBase.GetComponent<Renderer>();
                    render_Base.enabled = false;
                }

                // The item is granted after the visuals. Treasure runs a timed sequence of 0.4 s,
                // 0.02 s and 0.02 s before the mission is counted and LeftTreasureCount is
                // decremented. Other items hand their action to the board at once.
                if (HasBlockItem)
                {
                    GameObject goGet = null;
                    switch (m_eItemId)
                    {
                        case CBoardManager.eItemId.eTreasure:
                            {
                                pos = m_CBlockBase.transform.position;
                                yield return new WaitForSeconds(0.4f);
                                CBoardManager.THIS.PlaySound_TakeMission();
                                PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxGetTreasure[0], pos, Quaternion.identity);
                                PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxGetTreasure[1], pos, Quaternion.identity);
                                yield return new WaitForSeconds(0.02f);
                                Transform fxGetTreasure = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxGetTreasure[2], pos, Quaternion.identity);
                                fxGetTreasure.GetComponent<CGetTreasureTween>().GetTreasureTween(CBoardManager.THIS.m_posMissionTarget.position);
                                yield return new WaitForSeconds(0.02f);
                                CBoardManager.THIS.ReqGetMission();
                                CBoardManager.THIS.LeftTreasureCount--;
                                // Decrements the in-flight count and clamps it at 0: a count of 1
                                // becomes 0, and a count already at 0 becomes -1 and is clamped
                                // back to 0.
                                CBoardManager.THIS.m_iOnGetItems = (--CBoardManager.THIS.m_iOnGetItems) > 0 ? CBoardManager.THIS.m_iOnGetItems : 0;
                            }
                            break;
                        case CBoardManager.eItemId.eFood:
                            CBoardManager.THIS.PlaySound_MagicWater();
                            CBoardManager.THIS.ReqGetFood(m_iCol, m_iRow);
                            goGet = Object.Instantiate(CBoardManager.THIS.m_fxGetItem);
                            // pos comes from the cell's world position taken earlier; the flying
                            // item is placed at z 1.
                            goGet.transform.position = new Vector3(pos.x, pos.y, 1.0f);
                            goGet.GetComponent<tk2dSprite>().SetSprite(m_strItemSpriteName);
                            goGet.GetComponent<CGetItemMoveTween>().ItemMoveTween(CBoardManager.THIS.m_posMovesTarget.position, true);

                            CBoardManager.THIS.m_iOnGetItems = (--CBoardManager.THIS.m_iOnGetItems) > 0 ? CBoardManager.THIS.m_iOnGetItems : 0;
                            break;
                        case CBoardManager.eItemId.eTreasureBox:
                            CBoardManager.THIS.PlaySound_TakeItem();
                            goGet = Object.Instantiate(CBoardManager.THIS.m_fxGetItem);
                            goGet.transform.position = new Vector3(pos.x, pos.y, 1.0f);
                            goGet.GetComponent<tk2dSprite>().SetSprite(m_strItemSpriteName);
                            goGet.GetComponent<CGetItemMoveTween>().ItemMoveTween(CBoardManager.THIS.m_posItemTarget.position, true);
                            CBoardManager.THIS.ReqGetItem(m_iCol, m_iRow);
                            break;
                        case CBoardManager.eItemId.eToolDrillH:
                            // Drill, dynamite and bomb actions are queued on the board with the
                            // value 3 and this cell's position; dynamite also passes its colour in
                            // m_iColor. The drills add a magic-light effect at z -1 that is
                            // despawned after 0.25 s.
                            CBoardManager.THIS.AppendItemAction(CBoardManager.eItemId.eToolDrillH, 3, m_iCol, m_iRow, 0);
                            Transform fxMagic = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxMagicLight, CBoardManager.THIS.m_LevelBoard.transform);
                            Vector3 posMagic = CBoardManager.THIS.GetGridPos(m_iCol, m_iRow);
                            posMagic.z = -1;
                            fxMagic.transform.localPosition = posMagic;
                            CBoardManager.THIS.ReqDespawn(fxMagic, 0.25f);
                            break;
                        case CBoardManager.eItemId.eToolDrillV:
                            CBoardManager.THIS.AppendItemAction(CBoardManager.eItemId.eToolDrillV, 3, m_iCol, m_iRow, 0);
                            fxMagic = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxMagicLight, CBoardManager.THIS.m_LevelBoard.transform);
                            posMagic = CBoardManager.THIS.GetGridPos(m_iCol, m_iRow);
                            posMagic.z = -1;
                            fxMagic.transform.localPosition = posMagic;
                            CBoardManager.THIS.ReqDespawn(fxMagic, 0.25f);
                            break;
                        case CBoardManager.eItemId.eToolDynamite:
                            CBoardManager.THIS.AppendItemAction(CBoardManager.eItemId.eToolDynamite, 3, m_iCol, m_iRow, m_iColor);
                            break;
                        case CBoardManager.eItemId.eToolBomb:
                            CBoardManager.THIS.AppendItemAction(CBoardManager.eItemId.eToolBomb, 3, m_iCol, m_iRow, 0);
                            break;
                        case CBoardManager.eItemId.eToolFan:
                            CBoardManager.THIS.PlaySound_TakeItem();
                            CBoardManager.THIS.ReqFan(m_iCol, m_iRow);
                            break;
                        case CBoardManager.eItemId.eCoin1:
                            CBoardManager.THIS.PlaySound_TakeCoin();
                            CBoardManager.THIS.ReqGetCoin(pos, 10, m_iCol, m_iRow);
                            break;
                    }
                }

                // Cleanup order: the backlight returns to the pool, the base object is destroyed
                // and the reference cleared, and the board is told last, after every wait above
                // has finished.
                if (null != m_ItemBacklight)
                {
                    m_ItemBacklight.SetParent(null);
                    PoolManager.Pools["Effect"].Despawn(m_ItemBacklight);
                    m_ItemBacklight = null;
                }

                if (null != m_CBlockBase)
                {
                    Object.Destroy(m_CBlockBase.gameObject);
                    m_CBlockBase = null;
                }

                CBoardManager.THIS.SetBlockDestroyed(m_iCol, m_iRow);
            }
        }
    }

    //===================================================================================
    public void ReqDestroyNoColorBlock(int iLevel = 1)
    {
        // Hits a colourless cell, such as a treasure box, with one hit: it plays the ice-hit
        // effect and sound and then starts CoDestroyBlock(1) on the board. m_CBlockBase must exist
        // here.
        if (0 != m_iBlockColor)
            return;

        if (m_CBlockBase.transform.localPosition != m_posBlockPiece)
            m_CBlockBase.transform.localPosition = m_posBlockPiece;

        Vector3 pos = m_CBlockBase.transform.position;
        Quaternion rot = m_CBlockBase.transform.rotation;
        PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHitFrozen, pos, rot);
        CBoardManager.THIS.PlaySound_IceBlockHit();

        CBoardManager.THIS.StartCoroutine(CoDestroyBlock(1));
    }

    //===================================================================================
    public void ReqDestroyFrozenLevel(int iLevel = 1)
    {
        // Removes iLevel ice layers. Any result at or below 0 becomes -1 and hides the overlay,
        // while a positive result shows that level's sprite. For example, 3 layers hit by 1 leave
        // 2 and show Block_Frozen_2; 2 layers hit by 3 become -1. m_CBlockBase must exist here.
        if (0 >= m_iFrozenLevel)
            return;

        m_iFrozenLevel -= iLevel;

        if (0 >= m_iFrozenLevel)
            m_iFrozenLevel = -1;

        Vector3 pos = m_CBlockBase.transform.position;
        PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHitFrozen, pos, Quaternion.identity, m_CBlockBase.transform);
        CBoardManager.THIS.PlaySound_IceBlockHit();

        if (0 >= m_iFrozenLevel)
        {
            if (null != m_FrozenLevel)
                m_FrozenLevel.gameObject.SetActive(false);
        }
        else
        {
            switch (m_iFrozenLevel)
            {
                case 1: m_strFrozenSpriteName = "Block_Frozen_1"; break;
                case 2: m_strFrozenSpriteName = "Block_Frozen_2"; break;
                case 3: m_strFrozenSpriteName = "Block_Frozen_3"; break;
                case 4: m_strFrozenSpriteName = "Block_Frozen_4"; break;
                case 5: m_strFrozenSpriteName = "Block_Frozen_5"; break;
            }

            if (null != m_FrozenLevel)
                m_FrozenLevel.SetSprite(m_strFrozenSpriteName);
        }
    }

    //===================================================================================
    public void ReqBonusTimeWork()
    {
    }

    //===================================================================================
    public void ReqFreezeMagic()
    {
        // Only a cell at 0 is given one ice layer; a cell at -1 or already frozen is unchanged,
        // and no overlay is created here.
        if (0 == m_iFrozenLevel)
        {
            m_iFrozenLevel = 1;

            if (null == m_FrozenLevel)
            {
                //reviving시 생성하지 않도록
            }
        }
    }

    //===================================================================================
    public float ReqAfterMoveObstacleWork()
    {
        // Runs after a move and returns how long the board should wait. A spider hands the work to
        // the board and returns 0. Other obstacles act only on rows inside the screen window: with
        // ScreenRow_Bottom 0 and ScreenRow_Top 9, rows 1 to 8 act. Gears turn and check their
        // neighbours, and ice makers 1 to 4 return the board's timing for their target cell.
        float fDestroyTime = 0.0f;

        if (HasObstacle)
        {
            switch (m_eBlockType)
            {
                case eBlockType.eSpider:
                    CBoardManager.THIS.ReqSpiderWork(m_iCol, m_iRow);
                    return 0.0f;
            }

            if (m_iRow < CBoardManager.THIS.ScreenRow_Bottom + 1 || m_iRow >= CBoardManager.THIS.ScreenRow_Top)
            {
                return fDestroyTime;
            }

            if (null != m_BlockItem)
            {
                switch (m_eItemId)
                {
                    case CBoardManager.eItemId.eObstacleGear_0:
                    case CBoardManager.eItemId.eObstacleGear_1:
                    case CBoardManager.eItemId.eObstacleGear_2:
                        {
                            if (null != m_Clockwork)
                            {
                                m_Clockwork.DoClockwork();
                            }
                            CBoardManager.THIS.CheckObstacleGearWork(m_iCol, m_iRow);
                        }
                        break;
                    case CBoardManager.eItemId.eObstacleIceMaker_1:
                        {
                            fDestroyTime = CBoardManager.THIS.ReqObstacleIceMakerWork(m_iCol, m_iRow, m_iCol - 1, m_iRow);
                        }
                        break;
                    case CBoardManager.eItemId.eObstacleIceMaker_2:
                        {
                            fDestroyTime = CBoardManager.THIS.ReqObstacleIceMakerWork(m_iCol, m_iRow, m_iCol, m_iRow + 1);
                        }
                        break;
                    case CBoardManager.eItemId.eObstacleIceMaker_3:
                        {
                            fDestroyTime = CBoardManager.THIS.ReqObstacleIceMakerWork(m_iCol, m_iRow, m_iCol + 1, m_iRow);
                        }
                        break;
                    case CBoardManager.eItemId.eObstacleIceMaker_4:
                        {
                            fDestroyTime = CBoardManager.THIS.ReqObstacleIceMakerWork(m_iCol, m_iRow, m_iCol, m_iRow - 1);
                        }
                        break;
                }
            }
        }

        return fDestroyTime;
    }

    //===================================================================================
    public float ReqObstacleWork()
    {
        // Only gear obstacles act here: the clockwork turns and the board checks the gear's
        // neighbours. The returned delay is always 0.
        float fDestroyTime = 0.0f;

        if (HasObstacle)
        {
            if (null != m_BlockItem)
            {
                switch (m_eItemId)
                {
                    case CBoardManager.eItemId.eObstacleGear_0:
                    case CBoardManager.eItemId.eObstacleGear_1:
                    case CBoardManager.eItemId.eObstacleGear_2:
                        {
                            if (null != m_Clockwork)
                            {
                                m_Clockwork.DoClockwork();
                            }

                            CBoardManager.THIS.CheckObstacleGearWork(m_iCol, m_iRow);
                        }
                        break;
                }
            }
        }

        return fDestroyTime;
    }
}
