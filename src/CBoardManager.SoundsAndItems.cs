/*
 * Plays the board's sound effects and background music, maps tool names and numbers to item ids,
 * and applies inventory boosters to the board. It also shows a marker for the selected tool,
 * despawns pooled effects after a delay, saves and restores the blocks on screen, and marks stone
 * blocks of one colour as selected. The sound methods share one effect AudioSource and one BGM
 * AudioSource, and a few of them keep a last-call time to limit repeats. SaveScreenBlocks fills
 * two parallel lists that RestoreScreenBlocks later reads, so it has to run first. The board scans
 * cover every column and only the rows from ScreenRow_Bottom to ScreenRow_Top.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CBoardManager : MonoBehaviour
{
	public enum eScrollMode : int
	{
		eNone       = 0,
		eTop        = 1,
		eBottom     = 2,
		eBottomEndless = 3,
	}

	#region asset - sound

	/// <summary>
	/// The stamp is updated on every call, even when nothing plays, so the gap is measured from the
	/// last call and not the last sound. With calls at 0, 0.2, 0.4 and 0.6 s, only the first plays;
	/// a call at 1.0 s plays again.
	/// </summary>
	public void PlaySound_IronBlockHit() 
	{ 
		float fTime = Time.realtimeSinceStartup;
		if (0.3f < fTime - m_fTime_PlaySound_IronBlock)
		{
			m_asSoundEffect.PlayOneShot(m_acIronBlockHit);
		} 

		m_fTime_PlaySound_IronBlock = Time.realtimeSinceStartup;
	}
	public void PlaySound_TakeItem() { m_asSoundEffect.PlayOneShot(m_acTakeItem); }
	public void PlaySound_TakeMission() { m_asSoundEffect.PlayOneShot(m_acTakeMission); }

	/// <summary>
	/// Counts 1, 2 and 3 each play their own clip; any other count plays nothing.
	/// </summary>
	public void PlaySound_StageStar(int iCount)
	{ 
		if(iCount == 1) m_asSoundEffect.PlayOneShot(m_acStageStar_1);
		else if (iCount == 2) m_asSoundEffect.PlayOneShot(m_acStageStar_2);
		if (iCount == 3) m_asSoundEffect.PlayOneShot(m_acStageStar_3);
	}

	public void PlaySound_TakeCoin()
	{ 
		float fTime = Time.realtimeSinceStartup;
		if (0.3f < fTime - m_fTime_PlaySound_TakeCoin)
		{
			m_asSoundEffect.PlayOneShot(m_acTakeCoin);
		} 
			
		m_fTime_PlaySound_TakeCoin = Time.realtimeSinceStartup;
	}

	public void PlaySound_PannelOpen() 
	{ 
		float fTime = Time.realtimeSinceStartup;
		if (.5f < fTime - m_fTime_PlaySound_PannelOpen)
		{
			m_asSoundEffect.PlayOneShot(m_acPannelOpen);
		} 

		m_fTime_PlaySound_PannelOpen = Time.realtimeSinceStartup;
	}

	public void PlaySound_PannelClose() { m_asSoundEffect.PlayOneShot(m_acPannelClose); }
	public void PlaySound_ButtonClick() { m_asSoundEffect.PlayOneShot(m_acButtonClick); }
	public void PlaySound_TakeTreasure() { m_asSoundEffect.PlayOneShot(m_acTakeTreasure); }
	public void PlaySound_ShakeTreasureBox() { m_asSoundEffect.PlayOneShot(m_acShakeTreasureBox); }
	public void PlaySound_TreasureBoxOpen() { m_asSoundEffect.PlayOneShot(m_acTreasureBoxOpen); }
	public void PlaySound_EmptyEnergy() { m_asSoundEffect.PlayOneShot(m_acEmptyEnergy); }
	public void PlaySound_RankUp() { m_asSoundEffect.PlayOneShot(m_acRankUp); }
	/// <summary>
	/// The background music is stopped so the jingle plays alone; nothing here restarts it.
	/// </summary>
	public void PlaySound_MissionSuccess() 
	{ 
		m_asBGM.Stop();
		m_asSoundEffect.PlayOneShot(m_acMissionSuccess); 
	}
	public void PlaySound_GoldFinger() { m_asSoundEffect.PlayOneShot(m_acGoldFinger); }
	public void PlaySound_CantGoldFinger()
	{ 
		float fTime = Time.realtimeSinceStartup;
		if (.5f < fTime - m_fTime_PlaySound_CantGoldFinger)
		{
			m_asSoundEffect.PlayOneShot(m_acCantGoldFinger);
		}

		m_fTime_PlaySound_CantGoldFinger = Time.realtimeSinceStartup;
	}
	public void PlaySound_LevelComplete() { m_asSoundEffect.PlayOneShot(m_acLevelComplete); }

	public void PlaySound_LevelFailed() 
	{ 
		m_asBGM.Stop();
		m_asSoundEffect.PlayOneShot(m_acLevelFailed); 
	}

	/// <summary>
	/// Play starts the assigned clip from its beginning, so calling this while the clip already
	/// runs restarts it.
	/// </summary>
	public void PlayBGM_Wonderful(bool bPlay = true)
	{
		if(bPlay)
		{
			m_asBGM.clip = m_acWonderful;
			m_asBGM.Play();
		}
		else
		{
			m_asBGM.Stop();
		}
	}

	public void PlaySound_FireWork() { m_asSoundEffect.PlayOneShot(m_acFireWork); }
	public void PlaySound_Wow() { m_asSoundEffect.PlayOneShot(m_acWow); }
	public void PlaySound_BatClose() { m_asSoundEffect.PlayOneShot(m_acBat_Close); }
	public void PlaySound_BatOpen() { m_asSoundEffect.PlayOneShot(m_acBat_Open); }
	public void PlaySound_BatFly() { m_asSoundEffect.PlayOneShot(m_acBat_Fly); }
	public void PlaySound_BatNumber2() { m_asSoundEffect.PlayOneShot(m_acBat_Number2); }
	public void PlaySound_Quake() { m_asSoundEffect.PlayOneShot(m_acQuake); }
	public void PlaySound_QuakeNotice() { m_asSoundEffect.PlayOneShot(m_acQuake_Notice); }

	/// <summary>
	/// Uses the same last-call throttle as the hits above, with a one-second window.
	/// </summary>
	public void PlaySound_BlockFalling()
	{ 
		float fTime = Time.realtimeSinceStartup;
		if (1f < fTime - m_fTime_PlaySound_BlockFalling)
		{
			m_asSoundEffect.PlayOneShot(m_acBlockFalling_1);
		}

		m_fTime_PlaySound_BlockFalling = Time.realtimeSinceStartup;
	}

	#endregion asset - sound

	#region utility

	public enum eItemId : int
	{
		eNull       = 0,
		
		// 나무상자
		eTreasure   = 11,
		
		// 먹이
		eGold       = 100, // sub 
		eFood       = 200, // coin
		eEnergy     = 300,
		
		// 보상상자
		eTreasureBox = 500,
		
		// 열쇠
		eKey         = 600,
		
		// 도구
		eToolGoldFinger = 1000,  //ItemGold_3
		eToolPickAxe = 1001,	// ItemHammer_1
		
		eToolDrillH = 1100,		// ItemHammer_2
		
		eToolDrillV = 1200,		// ItemHammer_3
		
		eToolDynamite = 2100,	// Bomb_1
		
		eToolBomb = 3100,		// ItemHammer_4
		
		eToolFireBomb = 4100,	// ItemHammer_5
		
		eToolFan = 5100,		// ItemHammer_6
		
		eBoosterTime = 8010,
		
		eBoosterMove = 8020,
		
		eBoosterScore = 8030,
		
		eBoosterMana = 8040,
		
		eBoosterRandom = 8050,

        eCoin1 = 9101,
        eCoin2 = 9102,
        eCoin3 = 9103,
        
        // Obstacle
        eObstacleGear_0 = 10010,
        eObstacleGear_1 = 10011,
        eObstacleGear_2 = 10012,
        eObstacleIceMaker_0 = 10020,
        eObstacleIceMaker_1 = 10021,
        eObstacleIceMaker_2 = 10022,
        eObstacleIceMaker_3 = 10023,
        eObstacleIceMaker_4 = 10024,

        // 추가된 보물상자입니다
        eTreasureSet2011 = 22011,
        eTreasureSet2012 = 22012,
        eTreasureSet2023 = 22023,
        eTreasureSet2024 = 22024,
        eTreasureSet4011 = 24011,
        eTreasureSet4012 = 24012,
        eTreasureSet4013 = 24013,
        eTreasureSet4014 = 24014

	}
	
	/// <summary>
	/// Matching is exact and case-sensitive, and any string not listed gives eNull. For example,
	/// "Drill1" gives eToolDrillH (1100).
	/// </summary>
	public static eItemId GetToolId(string strId)
	{
		eItemId eTool = eItemId.eNull;
		
		switch(strId)
		{
		case "Time":		eTool = eItemId.eBoosterTime; break;
		case "Move":		eTool = eItemId.eBoosterMove; break;
		
		case "Score":		eTool = eItemId.eBoosterScore; break;
		case "Mana":		eTool = eItemId.eBoosterMana; break;
		case "Random":		eTool = eItemId.eBoosterRandom; break;
		
		case "Drill1":		eTool = eItemId.eToolDrillH; break; 
		case "Drill2":		eTool = eItemId.eToolDrillV; break; 
		case "Dynamite":	eTool = eItemId.eToolDynamite; break; 
		
		case "Bomb":		eTool = eItemId.eToolBomb; break; 
		}
		
		return eTool;
	}
	
	/// <summary>
	/// This is a plain cast, so any int comes back as an eItemId, including values the enum does
	/// not name.
	/// </summary>
	public static eItemId GetToolId(int iId)
	{
		return (eItemId)iId;
	}

	/// <summary>
	/// Booster flags are copied from the inventory into the board's own properties before
	/// ClearBoosterInfo runs, and the checks below read only those copies. Each flag that is
	/// handled is reset to false, so calling this again does nothing more unless the flags are set
	/// once more.
	/// </summary>
	public void UpdateItemProperties()
	{
		HasBonusTime = CInventory.Instance.HasBonusTime;
		HasBonusMoves = CInventory.Instance.HasBonusMoves;
		HasBonusScore = CInventory.Instance.HasBonusScore;
		HasBonusMana = CInventory.Instance.HasBonusMana;
		HasBonusRandomItem = CInventory.Instance.HasBonusRandomItem;

		CInventory.Instance.ClearBoosterInfo(); // 먼저 다 지운다.
		m_iGoldFinger_Rank = CInventory.Instance.GetTool_Rank((int)eItemId.eToolGoldFinger); // 골드핑거 레벨을 미리 읽어둔다.
		// The time booster raises this default to 5 s below, so this line has to come before that
		// check.
		m_fDraggingBlockDuration = 2.5f; // 드래깅 시간에 대한 기본 시간을 2.5초로 한다.

		// 시간 업, Time Up
		if(HasBonusTime)
		{
			HasBonusTime = false;
			m_fDraggingBlockDuration = 5f;
		}
		
		// 무브 업, Move Up
		if(HasBonusMoves)
		{
			HasBonusMoves = false;
			CGameManager.THIS.LeftMoves += 3;
		}
		
		// 스코어 업, Score Up
		if(HasBonusScore)
		{}
		
		// 에너지 50% 충진, Add Mana
		if(HasBonusMana)
		{
			HasBonusMana = false;
			
			// Each of the four indexes gets 50 added through AddEnergy.
			CGameManager.THIS.AddEnergy(1, 50);
			CGameManager.THIS.AddEnergy(2, 50);
			CGameManager.THIS.AddEnergy(3, 50);
			CGameManager.THIS.AddEnergy(4, 50);
		}
		
		// 짜잔, Ta-da?
		if(HasBonusRandomItem)
		{
			HasBonusRandomItem = false;
			
			// A block counts as a candidate when it can move and break, carries no item, has a
			// colour above 0, is not frozen (level 0 or less) and has no pollution.
			for(int iCol = 0; iCol < m_iCols; iCol++)
			{
				for (int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow++)
				{
					CBlockPiece cBlock = GetBlockPiece(iCol, iRow);

					if (cBlock != null 
					    && cBlock.IsMoveable
					    && cBlock.IsBreakable
					    && false == cBlock.HasBlockItem 
						&& 0 < cBlock.m_iBlockColor 
						&& 0 >= cBlock.m_iFrozenLevel
						&& 0 == cBlock.m_iPollutionLevel
						)
					{
						m_lstRandomItem.Add(cBlock);
					}
				}
			}
			
			if(0 < m_lstRandomItem.Count)
			{
				// The int overload of Range excludes its upper bound, so idx runs from 0 to Count
				// - 1. With 5 entries it is 0 to 4.
				int idx = UnityEngine.Random.Range(0, m_lstRandomItem.Count);
				CBlockPiece cBlock = m_lstRandomItem[idx];
				if(null != cBlock)
				{
					cBlock.m_eItemId = CGameManager.THIS.GetNewRandomItemId();
					cBlock.CreateBlockItem();
				}
			}
		}
	}
	
	/// <summary>
	/// The tween object is created on first use and reused afterwards. Its sprite is set on each
	/// selection, so it shows the tool selected now.
	/// </summary>
	public void ShowSelectedToolTween(bool bShow, eItemId eToolId)
	{
		if(bShow)
		{
			IsToolSelected = true;
			m_SelectedToolId = eToolId;
			
			if(null == m_SelectedToolTween)
			{
				m_SelectedToolTween = Instantiate(m_fxToolTween, Vector3.zero, Quaternion.identity);
			}
			
			switch(m_SelectedToolId)
			{
			case eItemId.eToolDrillH:
				m_SelectedToolTween.GetComponent<tk2dSprite>().SetSprite("BlockItem_DrillH_1");
				break;
			case eItemId.eToolDrillV:
				m_SelectedToolTween.GetComponent<tk2dSprite>().SetSprite("BlockItem_DrillV_1");
				break;
			case eItemId.eToolDynamite:
				m_SelectedToolTween.GetComponent<tk2dSprite>().SetSprite("BlockItem_Dynamite_1");
				break;
			case eItemId.eToolBomb:
				m_SelectedToolTween.GetComponent<tk2dSprite>().SetSprite("BlockItem_Bomb_1");
				break;
			}
			
			// The marker always starts at column 4, four rows above ScreenRow_Bottom. That grid
			// position is passed through the board's transform before it is set on the marker.
			int iCol = 4;
			int iRow = ScreenRow_Bottom + 4;
			m_SelectedToolCol = iCol;
			m_SelectedToolRow = iRow;
			
			m_SelectedToolTween.SetActive(true);
			Vector3 posTool = GetGridPos(iCol, iRow);
			posTool = m_LevelBoard.transform.TransformPoint(posTool);
			m_SelectedToolTween.transform.localPosition = posTool;
		}
		else
		{
			// Hiding only deactivates the marker. The object and m_SelectedToolId stay as they
			// were, and the next show reuses them.
			IsToolSelected = false;
			if(null != m_SelectedToolTween)
			{
				m_SelectedToolTween.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time. The null check also catches a transform destroyed during
	/// the wait, because Unity objects compare equal to null after they are destroyed.
	/// </summary>
	private IEnumerator CoReqDespawn(Transform tf, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		if(null != tf)
		{
			PathologicalGames.PoolManager.Pools["Effect"].Despawn(tf);
		}
	}
	
	/// <summary>
	/// The coroutine runs on this board, so it stops without despawning if the board is disabled or
	/// destroyed before the delay ends.
	/// </summary>
	public void ReqDespawn(Transform tf, float fDelay)
	{
		if(null == tf)
		{
			return;
		}
		
		StartCoroutine(CoReqDespawn(tf, fDelay));
	}
	
	/// <summary>
	/// Grid cells and their blocks are stored at the same index in two lists. Cells that are void,
	/// closed or empty, or that have no block or no block base, are skipped.
	/// </summary>
	public void SaveScreenBlocks()
	{
		// 화면 블록 읽기 초기화
		if(null == m_lstSaveScreenGrid) { m_lstSaveScreenGrid = new List<CGridPiece>(); }
		if(null == m_lstSaveScreenBlock) { m_lstSaveScreenBlock = new List<CBlockPiece>(); }

		m_lstSaveScreenGrid.Clear();
		m_lstSaveScreenBlock.Clear();

		for (int iCol = 0; iCol < m_iCols; iCol++)
		{
			for (int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow++)
			{
				CGridPiece tempGrid = GetGridPiece(iCol, iRow);
				if (tempGrid == null || tempGrid.m_bIsVoid || tempGrid.m_bIsClosed || tempGrid.m_bIsEmpty || tempGrid.m_CBlockPiece == null || null == tempGrid.m_CBlockPiece.m_CBlockBase)
				{
					continue;
				}
				
				CBlockPiece tempBlock = tempGrid.m_CBlockPiece;
				m_lstSaveScreenGrid.Add(tempGrid);
				m_lstSaveScreenBlock.Add(tempBlock);
			} // for (int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow++)
		}
	}

	/// <summary>
	/// Pass one empties every cell that a saved block now stands in. Pass two then puts each block
	/// back into its saved cell. Both passes must finish in this order: if block B had moved into
	/// A's saved cell, clearing B's cell after A was put back would empty A's cell again.
	/// </summary>
	public void RestoreScreenBlocks()
	{
		if(0 == m_lstSaveScreenGrid.Count)
		{
			return;
		}

		// 현재 표시되고 있는 블록을 Grid에서 분리한다
		for (int i = 0; i < m_lstSaveScreenBlock.Count; i++)
		{
			CBlockPiece tempBlock = m_lstSaveScreenBlock[i];
			if(null == tempBlock || null == tempBlock.m_CBlockBase)
			{
				continue;
			}
            
            // The block's current coordinates are used here, not its saved cell, so the cell it
            // has moved into is the one that gets emptied.
            CGridPiece tempGrid = GetGridPiece(tempBlock.m_iCol, tempBlock.m_iRow);
			if (null != tempGrid)
			{
				tempGrid.m_CBlockPiece = null;
				tempGrid.m_bIsEmpty = true;
			}
		}

		// 저장된 블록을 Grid에 연결한다
		for (int i = 0; i < m_lstSaveScreenGrid.Count; i++)
		{
			CGridPiece tempGrid = m_lstSaveScreenGrid[i];
			CBlockPiece tempBlock = m_lstSaveScreenBlock[i];

			if(null == tempGrid || null == tempBlock || null == tempBlock.m_CBlockBase)
			{
				continue;
			}

			tempGrid.m_CBlockPiece = tempBlock;
			tempGrid.m_bIsEmpty = false;
			
			// The block's coordinates and position are rebuilt from its saved cell so the data and
			// the visible block agree again.
			tempBlock.m_iCol = tempGrid.m_iCol;
			tempBlock.m_iRow = tempGrid.m_iRow;
			tempBlock.m_posBlockPiece = GetGridPos(tempBlock.m_iCol, tempBlock.m_iRow);
			
			tempBlock.m_CBlockBase.transform.localPosition = tempBlock.m_posBlockPiece;
		}

		// Gravity is requested only after every saved block is back in its cell.
		ReqGravityWork(true, 0f);
	}
	
	#endregion utility


	#region method

	
	/// <summary>
	/// Only stone blocks of the given colour on the visible rows are changed. Deselecting uses the
	/// same colour filter, so it has to get the colour that was selected, and m_iSelectedBlockColor
	/// is updated only when selecting.
	/// </summary>
	public void SetBlockSelected(bool bSet, int iBlockColor)
	{
		if (bSet)
		{
			m_iSelectedBlockColor = iBlockColor;
			for (int iCol = 0; iCol < m_iCols; iCol ++)
			{
				for (int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow ++)
				{
					CBlockPiece cStoneBlockPiece = GetBlockPiece(iCol, iRow);
					if (
						cStoneBlockPiece == null
						|| null == cStoneBlockPiece.m_CBlockBase
						|| cStoneBlockPiece.BlockType != CBlockPiece.eBlockType.eStone
						|| iBlockColor != cStoneBlockPiece.m_iBlockColor
					)
					{
						continue;
					}

					cStoneBlockPiece.Selected = true;
				}
			}
		}
		else
		{
			for (int iCol = 0; iCol < m_iCols; iCol ++)
			{
				for (int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow ++)
				{
					CBlockPiece cStoneBlockPiece = GetBlockPiece(iCol, iRow);
					if(
						cStoneBlockPiece == null
						|| null == cStoneBlockPiece.m_CBlockBase
						|| cStoneBlockPiece.BlockType != CBlockPiece.eBlockType.eStone
						|| iBlockColor != cStoneBlockPiece.m_iBlockColor
					)
					{
						continue;
					}
					
					cStoneBlockPiece.Selected = false;
				}
			}
		}
	}
		
	#endregion method
}
