/*
 * Moves blocks down their columns, converts between grid cells and board positions, scrolls the
 * board, and turns clicks into block destruction or tool effects (pickaxe, drills, dynamite, bomb,
 * fan). ReqMoveDownBlock updates m_GridPieces right away and returns a tween time; the chained
 * callbacks OnBlockPieceMoveComplete and then OnBlockPieceUpdatePos finish the visual move. Clicks
 * pass through OnBlockClicked to either UseToolToBlocks or ReqDestroyConnectedBlocks. The tool
 * coroutines raise m_iIsOnToolMode while they run, lower it at the end and then call
 * ReqGravityWork. PrepareGetGridPos must fill the position cache before GetGridPos or GetGridByPos
 * are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CBoardManager : MonoBehaviour
{
	/// <summary>
	/// Drops the block at (iCol, iRow) to the lowest empty cell it can reach and returns the tween
	/// time, or 0 when nothing moves or no animation is needed. Row numbers grow upward, so falling
	/// lowers the row. Example: block at row 5, rows 4 and 3 empty, row 2 occupied: the down-scan
	/// stops at 2, the up-scan finds 3, and the move count is 2.
	/// </summary>
	private float ReqMoveDownBlock(int iCol, int iRow)
	{
		CGridPiece gpPiece = m_GridPieces[ iCol, iRow ];
		if(null == gpPiece || gpPiece.m_bIsVoid || gpPiece.m_bIsClosed || gpPiece.m_bIsEmpty)
			return 0f;

		CBlockPiece bpPiece = gpPiece.m_CBlockPiece;
		if(null == bpPiece || false == bpPiece.IsDownable)
			return 0f;

		CGridPiece gpDest = null;

		// Scans down until a missing, closed or occupied cell is found. bEmpty records whether at
		// least one real (non-void) empty cell was passed, because a block never stops on a void
		// cell.
		int iRowTest = iRow - 1;
		bool bEmpty = false;
		while(0 <= iRowTest)
		{
			gpDest = GetGridPiece( iCol, iRowTest );
			if(null == gpDest)
				break;

			if(gpDest.m_bIsClosed)
				break;

			if(gpDest.m_bIsEmpty)
			{
				if(false == bEmpty && false == gpDest.m_bIsVoid && true == gpDest.m_bIsEmpty)
					bEmpty = true;
			}
			else
				break;

			iRowTest--;
		}

		// iRowTest now holds the blocking row, or -1 at the board bottom. The upward scan skips
		// void and closed cells and picks the first empty cell above the block, so a block can
		// fall past void gaps.
		if(false == bEmpty)
			return 0f;
		else
		{
			for(int iRowOk = iRowTest; iRowOk < m_iRows; iRowOk++)
			{
				gpDest = GetGridPiece( iCol, iRowOk );
				if(null != gpDest && false != gpDest.m_bIsVoid)
					continue;

				if(null != gpDest && false != gpDest.m_bIsClosed)
					continue;

				if(null != gpDest && true == gpDest.m_bIsEmpty)
				{
					iRowTest = iRowOk;
					break;
				}
			}
		}

		gpDest = GetGridPiece( iCol, iRowTest );
		if(null == gpDest || false == gpDest.m_bIsEmpty)
			return 0f;

		int iMoveCount = iRow - iRowTest;
		// m_tblMoveTime is indexed by the number of rows fallen, so it needs an entry for the
		// largest possible drop.
		float fMoveTime = m_tblMoveTime[ iMoveCount ];
		// The grid is updated before any animation, so later gravity passes see the new layout
		// even while the tween is still running.
		gpDest.m_CBlockPiece = bpPiece;
		gpDest.m_bIsEmpty = false;

		if(null != gpPiece)
		{
			gpPiece.m_CBlockPiece = null;
			gpPiece.m_bIsEmpty = true;
		}

		bpPiece.m_iRow = iRowTest;
		bpPiece.m_posBlockPiece = GetGridPos( iCol, iRowTest );
		bpPiece.m_iLastMoveCount = iMoveCount;

		// Blocks are shown once they land below ScreenRow_Top + 10, so blocks far above the view
		// stay hidden.
		if(ScreenRow_Top + 10 > iRowTest && false == bpPiece.m_CBlockBase.gameObject.activeSelf)
			bpPiece.m_CBlockBase.gameObject.SetActive(true);

		// More than two rows above the visible top there is no tween. The block is only snapped
		// into place when it is within 12 rows of the top, and 0 is returned so the caller does
		// not wait.
		if(ScreenRow_Top + 2 < iRowTest)
		{
			// on outer screen, moving count have no meaning, so just update the position
			if(ScreenRow_Top + 12 > iRowTest)
				bpPiece.m_CBlockBase.transform.localPosition = bpPiece.m_posBlockPiece;
			return 0f;
		}

		//moving down
		if(2 < ScreenRow_Bottom && (ScreenRow_Bottom - 2) > bpPiece.m_iRow)
		{
			float fMoveCount = iRow - (ScreenRow_Bottom - 2);
			Vector3 posTo = GetGridPos( iCol, ScreenRow_Bottom - 2);
			LeanTween.moveLocalY( bpPiece.m_CBlockBase.gameObject, posTo.y, fMoveTime ).setEase(LeanTweenType.easeInQuad).setOnComplete( OnBlockPieceUpdatePos, bpPiece );
		}
		else
			LeanTween.moveLocalY( bpPiece.m_CBlockBase.gameObject, bpPiece.m_posBlockPiece.y, fMoveTime ).setEase(LeanTweenType.easeInQuad).setOnComplete( OnBlockPieceMoveComplete, bpPiece );

		return fMoveTime;
	}
	
	/// <summary>
	/// LeanTween completion callback after a normal landing. It plays a short easeShake on local Y
	/// whose size grows with the rows fallen, then snaps the block to its cell.
	/// </summary>
	void OnBlockPieceMoveComplete(object obj)
	{
		CBlockPiece bp = (CBlockPiece) obj;
		if(null == bp)
			return;

		CBlockBase bb = bp.m_CBlockBase;
		if(null != bb && 0 < bp.m_iLastMoveCount)
		{
			float fAniTime = 0.12f;
			float fAniMove = 0.013f;
			// Amount by rows fallen: 1 gives 0.007, 2 gives 0.009, 3 gives 0.011, and 4 or more
			// give 0.013.
			switch(bp.m_iLastMoveCount)
			{
			case 1:
				fAniMove = 0.007f;
				break;
			case 2:
				fAniMove = 0.009f;
				break;
			case 3:
				fAniMove = 0.011f;
				break;
			default:
				fAniMove = 0.013f;
				break;
			}

			LeanTween.moveLocalY( bb.gameObject, fAniMove, fAniTime ).setEase(LeanTweenType.easeShake).setOnComplete( OnBlockPieceUpdatePos, bp );
			// Cleared at once, so a later landing that reports no new drop does not bounce again.
			bp.m_iLastMoveCount = 0;
		}
	}

	/// <summary>
	/// Final snap to the stored grid position, which undoes any offset left by a partial tween or
	/// the shake.
	/// </summary>
	void OnBlockPieceUpdatePos(object obj)
	{
		CBlockPiece bp = (CBlockPiece) obj;
		if(null == bp || null == bp.m_CBlockBase)
			return;

		bp.m_CBlockBase.transform.localPosition = bp.m_posBlockPiece;
	}

	/// <summary>
	/// Moves the block's grid ownership from iRowFrom to iRowTo without checking that the
	/// destination is free, then starts the tween and the falling sound. There is no yield except
	/// the early exit, so all of it runs on the first step of the coroutine.
	/// </summary>
	IEnumerator CoMoveDownBlock(int iCol, int iRowFrom, int iRowTo, float fMoveCount, float fMoveTime)
	{
		CBlockPiece bp = m_GridPieces[ iCol, iRowFrom ].m_CBlockPiece;
		if(null == bp || null == bp.m_BlockBase)
			yield break;

		m_GridPieces[ iCol, iRowTo ].m_CBlockPiece = bp;
		m_GridPieces[ iCol, iRowTo ].m_bIsEmpty = false;

		m_GridPieces[ iCol, iRowFrom ].m_CBlockPiece = null;
		m_GridPieces[ iCol, iRowFrom ].m_bIsEmpty = true;

		bp.m_iRow = iRowTo;
		bp.m_posBlockPiece = GetGridPos( iCol, iRowTo );

		LeanTween.moveLocalY( bp.m_CBlockBase.gameObject, bp.m_posBlockPiece.y, fMoveTime ).setEase(LeanTweenType.easeInQuad);
		PlaySound_BlockFalling();
	}

	
	/// <summary>
	/// True when nothing rests on the block: it is at the visible top, the cell above is missing,
	/// or that cell is empty or has no block.
	/// </summary>
	bool NeedMoveVibration(int iCol, int iRow)
	{
		if(ScreenRow_Top == iRow)
			return true;

		CGridPiece gp = GetGridPiece( iCol, iRow + 1);
		if(null == gp)
			return true;

		if(false != gp.m_bIsEmpty || null == gp.m_CBlockPiece)
			return true;

		return false;
	}

	/// <summary>
	/// Scrolls the board so that iRow becomes ScrollRow. Targets below 7 are clamped to 7.
	/// </summary>
	IEnumerator CoScrollDown(int iRow)
	{
		iRow = (7 > iRow) ? 7 : iRow;
		float fMoveTime = 0f;

		if(ScrollRow != iRow)
		{
			int iMoveRow = iRow;

			// Rows scrolled, at least 1, so a move upward is timed as a one-row scroll.
			float fMoveCount = (float) ScrollRow - (float) iMoveRow;
			int iMoveCount = ScrollRow - iMoveRow;

			if(1f > fMoveCount)
				fMoveCount = 1f;

			ScrollRow = iRow;
			m_posLevelBoard = GetLevelBoardPos( iMoveRow );
			fMoveTime = c_fScrollDownTime;

			// Longer scrolls get more time, but less than linear. Example: 5 rows gives 5 × 45/50
			// = 4.5, so the time is 4.5 × c_fScrollDownTime.
			if(2f <= fMoveCount)
			{
				fMoveCount *= (50f - fMoveCount)/50f;
				fMoveTime *= fMoveCount;
			}

			LeanTween.moveLocal( m_LevelBoard.gameObject, m_posLevelBoard, fMoveTime ).setEase(LeanTweenType.easeOutQuad);

			// block activate
			int iRowStart = iMoveRow + iMoveCount - 12;
			int iRowEnd = iMoveRow - 12;

			if(iRowEnd < 0)
				iRowEnd = 0;

			for(int iRowActs = iRowStart; iRowActs >= iRowEnd; iRowActs--)
			{
				if(iRowActs <= ScreenRow_Bottom - 10)
					break;

				for(int iCol = 0; iCol < m_iCols; iCol++)
				{
					CBlockPiece bp = GetBlockPiece( iCol, iRowActs );

					if(null != bp && null != bp.m_CBlockBase && bp.BlockType != CBlockPiece.eBlockType.eDecoration)
						bp.m_CBlockBase.gameObject.SetActive(true);
				}
			}

			// The extra 0.1 s lets the tween settle before the caller continues.
			yield return new WaitForSeconds( fMoveTime + 0.1f);
		}
	}

	/// <summary>
	/// Side effect: also stores LevelBoardPos. Example: 30 rows with iRow 15 gives 13 ×
	/// c_fGridPosValue on Y.
	/// </summary>
	public Vector3 GetLevelBoardPos(int iRow)
	{
		LevelBoardPos = m_iRows - iRow - 2;
		return new Vector3( 0f, ((float) LevelBoardPos) * c_fGridPosValue, 0f );
	}
	
	/// <summary>
	/// Caches a centred position for every cell. X runs from -(cols-1)/2 to +(cols-1)/2 grid units
	/// (8 columns: -3.5 to 3.5). Y puts the top row at 3 units, and every other row is lower.
	/// </summary>
	void PrepareGetGridPos()
	{
		m_GridPositions = new Vector3[ m_iCols, m_iRows];

		for(int iCol = 0; iCol < m_iCols; iCol++)
		{
			for(int iRow = 0; iRow < m_iRows; iRow++)
			{
				Vector3 pos = new Vector3(
					((((float) iCol) - ((float) m_iCols * 0.5f) + 0.5f) * c_fGridPosValue),
					(((float)iRow) - ((float)m_iRows) + 4.0f) * c_fGridPosValue, 0f);
				m_GridPositions[ iCol, iRow ] = pos;
			}
		}
	}

	/// <summary>
	/// Inverse of the cache, which holds only if c_fGridPosValueDiv is 1 / c_fGridPosValue.
	/// Example: X -3.5 with 8 columns gives -3.5 + 4 = 0.5, which truncates to column 0. Y adds 0.5
	/// so the cell centre r becomes r + 0.5 and truncates to r. Truncation goes toward zero, so
	/// slightly negative values map to index 0.
	/// </summary>
	CGridPiece GetGridByPos(Vector3 pos)
	{
		int iX = (int) ( pos.x * c_fGridPosValueDiv + (float) m_iCols * 0.5f );
		int iY = (int) ( pos.y * c_fGridPosValueDiv + (float) m_iRows - 4.0f + 0.5f );
		
		return GetGridPiece( iX, iY );
	}

	/// <summary>
	/// Out-of-range cells give Vector3.zero, which a caller cannot tell apart from a real position
	/// at the origin.
	/// </summary>
	public Vector3 GetGridPos(int iCol, int iRow)
	{
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return Vector3.zero;

		return m_GridPositions[ iCol, iRow ];
	}

	public void OnBlockClicked(int iCol, int iRow)
	{
		// The time is recorded before validation, so even a rejected click counts as activity.
		m_timeLastTime = Time.realtimeSinceStartup;
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return;

		// Only rows inside the visible window [ScreenRow_Bottom, ScreenRow_Top] react.
		if(ScreenRow_Top < iRow || ScreenRow_Bottom > iRow)
			return;

		// Tool Mode Stuff
		if(false != CGameManager.THIS.IsToolMode)
		{
			// Clicks in tool mode always use rank 3. Tool mode is turned off even when the tool
			// did nothing, but SetToolUsed is only called on success.
			UseToolToBlocks( CGameManager.THIS.SelectedToolId, 3, iCol, iRow);
			CGameManager.THIS.IsToolMode = false;
			return;
		}

		ReqDestroyConnectedBlocks(iCol, iRow, false);
	}

	/// <summary>
	/// Stores the cell later used by UseSelectedToolToBlocks and moves the marker, if there is one,
	/// to that cell's world position.
	/// </summary>
	void SetSelectedToolPos(int iCol, int iRow)
	{
		m_SelectedToolCol = iCol;
		m_SelectedToolRow = iRow;

		if(null != m_SelectedToolTween)
		{
			Vector3 posTool = GetGridPos( iCol, iRow );
			posTool = m_LevelBoard.transform.TransformPoint( posTool );

			m_SelectedToolTween.transform.localPosition = posTool;
		}
	}

	/// <summary>
	/// Destroys the visible block at level 1 right away, skipping blocks that are already being
	/// destroyed, then empties the splash list.
	/// </summary>
	public void OnDrillClicked(int iCol, int iRow)
	{
		m_timeLastTime = Time.realtimeSinceStartup;
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return;

		if(ScreenRow_Top < iRow || ScreenRow_Bottom > iRow)
			return;

		CBlockPiece bp = m_GridPieces[ iCol, iRow ].m_CBlockPiece;
		if(null != bp && null != bp.m_CBlockBase && false == bp.m_bOnDestroying)
		{
			StartCoroutine( bp.CoDestroyBlock( 1 ) );
			m_lstSplashDamageBlocks.Clear();
		}
	}

	/// <summary>
	/// Sets the block destroyed by player - very fast action but used in player boardmanager
	/// </summary>
	/// <param name="iCol">Col.</param>
	/// <param name="iRow">Row.</param>
	public void SetBlockDestroyed_Fast(int iCol, int iRow)
	{
		// Clears the cell only. There is no block count change and no gravity request.
		CGridPiece gp = m_GridPieces[ iCol, iRow ];
		if(null == gp)
			return;

		gp.m_bIsEmpty = true;
		gp.m_CBlockPiece = null;
	}

	/// <summary>
	/// Full removal: marks the cell empty, lowers the live block count and requests gravity.
	/// Decorations leave their piece in place and only mark the cell empty. Fog and item blocks are
	/// not counted.
	/// </summary>
	public void SetBlockDestroyed(int iCol, int iRow)
	{
		CGridPiece gp = m_GridPieces[ iCol, iRow ];
		if(null == gp)
			return;

		CBlockPiece bp = gp.m_CBlockPiece;
		if(null != bp)
		{
			// is decoration, just set the grid empty
			if(CBlockPiece.eBlockType.eDecoration == bp.BlockType)
			{
				gp.m_bIsEmpty = true;
				return;
			}

			gp.m_bIsEmpty = true;
			gp.m_CBlockPiece = null;
			if(CBlockPiece.eBlockType.eFog != bp.BlockType && CBlockPiece.eBlockType.eItem != bp.BlockType)
				m_iBlockCount_Now--;

			bp = null;
			ReqGravityWork(true, 0f);
		}
	}

	/// <summary>
	/// Queues splash damage on the four orthogonal neighbours. The checks are done in
	/// ReqSplashDamage.
	/// </summary>
	public void ReqSplashDamages(int iCol, int iRow)
	{
		//left
		ReqSplashDamage( iCol - 1, iRow );
		//right
		ReqSplashDamage( iCol + 1, iRow );
		//top
		ReqSplashDamage( iCol, iRow - 1 );
		//bottom
		ReqSplashDamage( iCol, iRow + 1 );
	}
	
	/// <summary>
	/// Skips cells off the board or below the visible bottom, then queues frozen blocks and blocks
	/// with colour 0, each only once.
	/// </summary>
	void ReqSplashDamage(int iCol, int iRow)
	{
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return;

		if(ScreenRow_Bottom > iRow)
			return;

		CBlockPiece bp = m_GridPieces[ iCol, iRow ].m_CBlockPiece;
		if(null != bp)
		{
			if(0 < bp.m_iFrozenLevel || 0 == bp.m_iBlockColor)
			{
				if(false == m_lstSplashDamageBlocks.Contains( bp ))
					m_lstSplashDamageBlocks.Add( bp );
			}
		}
	}

	/// <summary>
	/// Always hides the marker. Only when bCommit is true does it apply m_SelectedToolId, at rank
	/// 3, to the cell stored by SetSelectedToolPos.
	/// </summary>
	public void UseSelectedToolToBlocks(bool bCommit)
	{
		if(null != m_SelectedToolTween)
		{
			m_SelectedToolTween.gameObject.SetActive(false);
		}

		if(bCommit)
		{
			UseToolToBlocks( m_SelectedToolId, 3, m_SelectedToolCol, m_SelectedToolRow );
		}
	}

	/// <summary>
	/// Sends the request to the handler for the tool. A tool counts as used only when its handler
	/// returns true.
	/// </summary>
	void UseToolToBlocks(eItemId eToolId, int iRank, int iCol, int iRow)
	{
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
		{
			Debug.Log("UseToolToBlocks : Out of Index");
			return;
		}

		bool bResult = false;
		switch(eToolId)
		{
		case eItemId.eToolPickAxe:
			bResult = ReqDestroySingleBlock( iCol, iRow, iRank );
			break;
		case eItemId.eToolDrillH:
			bResult = ReqDestroyHorizontalBlocks( iCol, iRow, iRank );
			break;
		case eItemId.eToolDrillV:
			bResult = ReqDestroyVerticalBlocks( iCol, iRow, iRank );
			break;
		case eItemId.eToolDynamite:
			{
				CGridPiece gp = GetGridPiece( iCol, iRow );
				if(null != gp)
				{
					CBlockPiece bp = gp.m_CBlockPiece;
					// Dynamite only works on a stone block with a colour above 0, and then targets
					// that colour.
					if(null != bp && CBlockPiece.eBlockType.eStone == bp.BlockType && 0 < bp.m_iBlockColor)
						bResult = ReqDestroySameBlocks( iCol, iRow, bp.m_iBlockColor, iRank );
				}
			}
			break;
		case eItemId.eToolBomb:
			bResult = ReqDestroyAreaBlocks( iCol, iRow, iRank );
			break;
		case eItemId.eToolFan:
			// The fan ignores the cell.
			bResult = ReqFan( iCol, iRow );
			break;
		default:
			break;
		}

		// Set tool used
		if(false != bResult)
			CGameManager.THIS.SetToolUsed( eToolId );
	}

	/// <summary>
	/// Req the destroy single block.
	/// </summary>
	/// <returns><c>true</c>, if destroy single block was reqed, <c>false</c> otherwise.</returns>
	/// <param name="iCol">Col.</param>
	/// <param name="iRow">Row.</param>
	bool ReqDestroySingleBlock(int iCol, int iRow, int iLevel = 1)
	{
		// There is no bounds check, so callers must pass a valid cell. Breakable blocks and frozen
		// blocks are accepted.
		CBlockPiece bp = m_GridPieces[ iCol, iRow ].m_CBlockPiece;
		if(null != bp && null != bp.m_BlockBase)
		{
			if(false != bp.IsBreakable)
			{
				StartCoroutine( CoDestroySingleBlock( iCol, iRow, iLevel ) );
				return true;
			}
			else
			{
				// frozen block can break the single block!
				if(0 < bp.m_iFrozenLevel)
				{
					StartCoroutine( CoDestroySingleBlock( iCol, iRow, iLevel ) );
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Pickaxe sequence: effect and sound, 0.7 s wait, destroy, splash damage after 0.01 s, then
	/// 0.35 s before lowering the tool counter and requesting gravity.
	/// </summary>
	IEnumerator CoDestroySingleBlock(int iCol, int iRow, int iLevel)
	{
		CBlockPiece bp = m_GridPieces[ iCol, iRow ].m_CBlockPiece;
		if(null == bp || null == bp.m_CBlockBase)
			yield break;

		m_iIsOnToolMode++;
		
		Vector3 pos = GetGridPos(iCol, iRow);
		pos = m_LevelBoard.transform.TransformPoint( pos );
		GameObject goTool = Instantiate(m_fxTools[ 1 ], pos, Quaternion.identity);

		// A high sorting order so the tool effect draws above the blocks.
		goTool.GetComponent<Renderer>().sortingOrder = 30001;
		m_asSoundEffect.PlayOneShot(m_acPickAxe);

		yield return new WaitForSeconds(0.7f);
		// The list is cleared before the destroy so that splash damage only covers what this hit
		// queues.
		m_lstSplashDamageBlocks.Clear();
		StartCoroutine( bp.CoDestroyBlock(iLevel) );
		yield return new WaitForSeconds(0.01f);
		ReqSplashDamageBlocks();
		yield return new WaitForSeconds(0.35f);

		m_iIsOnToolMode--;
		ReqGravityWork(true,0f);
	}

	/// <summary>
	/// Only checks the bounds. It returns true even when no block of that colour is visible.
	/// </summary>
	public bool ReqDestroySameBlocks(int iCol, int iRow, int iBlockColor, int iToolRank = 0)
	{
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return false;

		StartCoroutine(CoDestroySameBlocks(iCol, iRow, iBlockColor, iToolRank));

		return true;
	}

	/// <summary>
	/// Breaks up to 10 random visible blocks of iBlockColor. The effect is indexed by iBlockColor -
	/// 1, so colours start at 1.
	/// </summary>
	IEnumerator CoMagicDestroySameBlocks(int iCol, int iRow, int iBlockColor)
	{
		m_iIsOnToolMode++;
		
		m_lstSameColorBlocks.Clear();
		m_lstSelectedSameColorBlocks.Clear();
		
		PlaySound_MagicTonado();

		Vector3 posStart = GetGridPos(iCol, iRow);
		posStart.z = -1f;

		Transform fxWind = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxMagicWind[ iBlockColor - 1 ], m_LevelBoard.transform);
		fxWind.localPosition = posStart;

		yield return new WaitForSeconds(0.25f);
		
		CBlockPiece bp = null;
		for(int iCol1 = 0; iCol1 < m_iCols; iCol1++)
		{
			for(int iRow1 = ScreenRow_Bottom; iRow1 <= ScreenRow_Top; iRow1++)
			{
				bp = m_GridPieces[ iCol1, iRow1 ].m_CBlockPiece;
				if(null != bp && null != bp.m_BlockBase)
				{
					if(false != bp.IsBreakable && iBlockColor == bp.m_iBlockColor && false == bp.m_bOnDestroying)
						m_lstSameColorBlocks.Add( bp );
				}
			}
		}

		// make random target
		m_iDynamite_Block_Count = 10;
		// The picks are random and without repeats, because each chosen block is removed from the
		// candidate list.
		for(int iCount = 0; iCount < m_iDynamite_Block_Count; iCount++)
		{
			if(0 == m_lstSameColorBlocks.Count)
				break;

			int iIndex = UnityEngine.Random.Range(0, m_lstSameColorBlocks.Count);
			m_lstSelectedSameColorBlocks.Add( m_lstSameColorBlocks[ iIndex ] );
			m_lstSameColorBlocks.RemoveAt( iIndex );
		}

		int iDestroyCount = m_lstSelectedSameColorBlocks.Count;
		if(0 < iDestroyCount)
		{
			for(int iDestroy = 0; iDestroy < m_lstSelectedSameColorBlocks.Count; iDestroy++)
			{
				CBlockBase bb = m_lstSelectedSameColorBlocks[ iDestroy ].m_CBlockBase;
				if(null != bb)
				{
					if(null != bb.m_CBlockPiece)
						bb.m_CBlockPiece.Selected = true;

					StartCoroutine( bb.CoReqFlinch() );

					PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxMagicWindReady, bb.transform.position, Quaternion.identity, bb.transform);
					yield return new WaitForSeconds(0.01f);
				}
			}

			// Each marked block already took 0.01 s, so this wait keeps the total delay near 0.55
			// s. Example: 10 blocks wait 0.45 s more.
			float fWait = 0.55f - ((float) iDestroyCount) * 0.01f;
			if(0f < fWait)
				yield return new WaitForSeconds(fWait);
			
			int iDestroyed = 0;
			for(int iDestroy = 0; iDestroy < m_lstSelectedSameColorBlocks.Count; iDestroy++)
			{
				// Frozen blocks are hit but do not count toward score or energy.
				if(0 == m_lstSelectedSameColorBlocks[ iDestroy ].m_iFrozenLevel)
					iDestroyed++;
				StartCoroutine(m_lstSelectedSameColorBlocks[ iDestroy ].CoDestroyBlock(1));
				yield return null;
			}
			
			m_lstSplashDamageBlocks.Clear();
			yield return null;

			// Get Point
			Vector3 replyPos = GetGridPos(iCol, iRow);
			// Score uses the board-local cell position, while energy needs the world position,
			// computed next.
			CGameManager.THIS.GetScorePoint( replyPos, iDestroyed );

			// Get Energy
			replyPos = m_LevelBoard.transform.TransformPoint(replyPos);
			CGameManager.THIS.ReqGetEnergy(replyPos, iDestroyed, iBlockColor);

			SetBlockSelected(false, iBlockColor);
		}
		yield return null;

		if(null != fxWind)
			PathologicalGames.PoolManager.Pools["Effect"].Despawn(fxWind);

		m_iIsOnToolMode--;
		ReqGravityWork(true,0f);
	}

	/// <summary>
	/// Dynamite version: the same random pick of up to 10 visible blocks of one colour, with a
	/// colour sprite, ready effects, a camera shake and one explosion.
	/// </summary>
	IEnumerator CoDestroySameBlocks(int iCol, int iRow, int iBlockColor, int iToolRank)
	{
		m_iIsOnToolMode++;

		m_lstSameColorBlocks.Clear();
		m_lstSelectedSameColorBlocks.Clear();

		CBlockPiece bp = null;
		
		// Get start position
		Vector3 posStart = Vector3.zero;
		posStart = GetGridPos(iCol, iRow);
		posStart = m_LevelBoard.transform.TransformPoint( posStart );
		
		for(int iCol1 = 0; iCol1 < m_iCols; iCol1++)
		{
			for(int iRow1 = ScreenRow_Bottom; iRow1 <= ScreenRow_Top; iRow1++)
			{
				bp = m_GridPieces[ iCol1, iRow1 ].m_CBlockPiece;
				if(null != bp && false != bp.IsBreakable && iBlockColor == bp.m_iBlockColor && false == bp.m_bOnDestroying)
				{
					if(null != bp.m_BlockBase)
						m_lstSameColorBlocks.Add( bp );
				}
			}
		}

		// make random target
		m_iDynamite_Block_Count = 10;
		for(int iCount = 0; iCount < m_iDynamite_Block_Count; iCount++)
		{
			if(0 == m_lstSameColorBlocks.Count)
				break;

			int iIndex = UnityEngine.Random.Range(0, m_lstSameColorBlocks.Count);
			m_lstSelectedSameColorBlocks.Add( m_lstSameColorBlocks[ iIndex ] );
			m_lstSameColorBlocks.RemoveAt( iIndex );
		}

		GameObject goToolDynamite = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxToolDynamiteTween, posStart, Quaternion.identity).gameObject;

		string strSpriteName = "BlockItem_Dynamite_1";

		// Colours 1 to 5 pick their own sprite. Any other value keeps the colour 1 sprite.
		switch(iBlockColor)
		{
		case 1:
			strSpriteName = "BlockItem_Dynamite_1";
			break;
		case 2:
			strSpriteName = "BlockItem_Dynamite_2";
			break;
		case 3:
			strSpriteName = "BlockItem_Dynamite_3";
			break;
		case 4:
			strSpriteName = "BlockItem_Dynamite_4";
			break;
		case 5:
			strSpriteName = "BlockItem_Dynamite_5";
			break;
		}

		goToolDynamite.GetComponent<tk2dSprite>().SetSprite( strSpriteName );

		yield return new WaitForSeconds( 0.25f );

		int iDestroyCount = m_lstSelectedSameColorBlocks.Count;
		m_lstDynamiteReady.Clear();
		if(0 < iDestroyCount)
		{
			for(int iDestroy = 0; iDestroy < m_lstSelectedSameColorBlocks.Count; iDestroy++)
			{
				CBlockBase bb = m_lstSelectedSameColorBlocks[ iDestroy ].m_CBlockBase;
				if(null != bb)
				{
					Transform fxToolDynamiteReady = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxToolDynamiteItemReady, posStart, Quaternion.identity, m_LevelBoard.transform);
					m_lstDynamiteReady.Add( fxToolDynamiteReady );

					Vector3 posDynamiteItem = GetGridPos(bb.m_CBlockPiece.m_iCol, bb.m_CBlockPiece.m_iRow);

					CToolDynamiteItemReady ToolDynamiteItemReady = fxToolDynamiteReady.GetComponent< CToolDynamiteItemReady >();
					// The index + 1 passed here orders the ready effects.
					ToolDynamiteItemReady.DynamitePieceScaleTween(posDynamiteItem, iDestroy + 1);
				}
			}
			
			// Example: 10 blocks wait 10 × 0.015 + 0.65 = 0.8 s.
			float fWait = ((float) iDestroyCount) * 0.015f + 0.65f;
			yield return new WaitForSeconds(fWait);

			for(int nReady = 0; nReady < m_lstDynamiteReady.Count; nReady++)
			{
				// Unparented before despawning so the pooled effect does not stay under the board.
				m_lstDynamiteReady[nReady].SetParent(null);
				PathologicalGames.PoolManager.Pools["Effect"].Despawn(m_lstDynamiteReady[nReady]);
			}

			LeanTween.moveX (m_camMain, 0.02f, 0.075f).setEase (LeanTweenType.easeShake).setRepeat (2);
			LeanTween.moveY (m_camMain, 0.02f, 0.055f).setEase (LeanTweenType.easeShake).setRepeat (2);

			Vector3 posBomb = new Vector3(0, 0, 0);
			PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxToolBombExplosion, posBomb, Quaternion.identity);

			int iDestroyed = 0;
			// All selected blocks are destroyed in the same frame. Frozen ones are left out of the
			// count.
			for(int iDestroy = 0; iDestroy < m_lstSelectedSameColorBlocks.Count; iDestroy++)
			{
				if(0 == m_lstSelectedSameColorBlocks[ iDestroy ].m_iFrozenLevel)
					iDestroyed++;
				StartCoroutine(m_lstSelectedSameColorBlocks[ iDestroy ].CoDestroyBlock(1));
			}
			m_asSoundEffect.PlayOneShot(m_acBomb);
			m_lstSplashDamageBlocks.Clear();

			yield return null;

			// Get Point
			Vector3 replyPos = GetGridPos(iCol, iRow);
			CGameManager.THIS.GetScorePoint( replyPos, iDestroyed );

			// Get Energy
			replyPos = m_LevelBoard.transform.TransformPoint(replyPos);
			CGameManager.THIS.ReqGetEnergy(replyPos, iDestroyed, iBlockColor);
		}
		
		// Resets the camera after the shake tweens. This also runs when nothing was selected.
		m_camMain.transform.position = new Vector3(0f, 0f, -1f);

		m_iIsOnToolMode--;
		ReqGravityWork(true,0f);
	}

	/// <summary>
	/// Reuses a ring of 5 drill instances, creating each one on first use. A sixth request reuses
	/// the drill from five requests earlier, even if it is still active.
	/// </summary>
	CToolDrillH GetDrillH_Tool()
	{
		if(null == m_Tools_DrillH)
			m_Tools_DrillH = new CToolDrillH[ 5 ]; 

		m_iTools_DrillH_Index++;
		if(5 <= m_iTools_DrillH_Index)
			m_iTools_DrillH_Index = 0;

		if(null == m_Tools_DrillH[ m_iTools_DrillH_Index ])
		{
			GameObject goDrillH = Instantiate(m_fxTools[ 2 ]);
			m_Tools_DrillH[ m_iTools_DrillH_Index ] = goDrillH.GetComponent<CToolDrillH>();
		}
		else
			m_Tools_DrillH[ m_iTools_DrillH_Index ].gameObject.SetActive(true);

		return m_Tools_DrillH[ m_iTools_DrillH_Index ];
	}

	/// <summary>
	/// Req the destroy horizontal blocks. It destroy 8x1 region
	/// </summary>
	/// <returns><c>true</c>, if destroy horizontal blocks was reqed, <c>false</c> otherwise.</returns>
	/// <param name="iCol">Col.</param>
	/// <param name="iRow">Row.</param>
	public bool ReqDestroyHorizontalBlocks(int iCol, int iRow, int iToolRank = 0)
	{
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
        {
            Debug.Log("Action : ReqDestroyHorizontalBlocks : 2");
            return false;
        }

		// Raised once for the whole request, even when two drills run.
		m_iIsOnToolMode++;

		// start position
		Vector3 posStart = GetGridPos(iCol, iRow);
		posStart = m_LevelBoard.transform.TransformPoint( posStart );
		// The drill starts at a fixed world X and travels along the row.
		posStart.x = -0.60f;

		int iBlockCount = 8;
		int iHLineCount = 1;
		// Blocks and lines by rank: 1 gives 4, 2 gives 6, 3 gives 8, 4 gives 5 on 2 lines, 5 gives
		// 6 on 2 lines, 6 gives 8 on 2 lines. Any other rank gives 8 on 1 line.
		switch(iToolRank)
		{
		case 1: iBlockCount = 4; break;
		case 2: iBlockCount = 6; break;
		case 3: iBlockCount = 8; break;
		case 4: iBlockCount = 5; iHLineCount = 2; break;
		case 5: iBlockCount = 6; iHLineCount = 2; break;
		case 6: iBlockCount = 8; iHLineCount = 2; break;
		}

		CToolDrillH toolDrillH = GetDrillH_Tool();
		toolDrillH.transform.position = posStart;
		toolDrillH.BlockCount = iBlockCount;
		StartCoroutine( toolDrillH.CoMoveDrillH(iCol, iRow) );

		if(1 < iHLineCount)
		{
			int iRow1 = iRow;
			// The second line goes one row lower, unless the clicked row is at or below the
			// visible bottom, in which case it goes one row higher.
			if(ScreenRow_Bottom < iRow)
				iRow1--;
			else
				iRow1++;

			posStart = GetGridPos(iCol, iRow1);
			posStart = m_LevelBoard.transform.TransformPoint( posStart );
			posStart.x = -0.60f;

			CToolDrillH toolDrillH1 = GetDrillH_Tool();
			toolDrillH1.transform.position = posStart;
			toolDrillH1.BlockCount = iBlockCount;
			StartCoroutine( toolDrillH1.CoMoveDrillH(iCol, iRow1) );
		}

		m_asSoundEffect.PlayOneShot(m_acDrill);
		return true;
	}

	/// <summary>
	/// The same 5-slot reuse ring as GetDrillH_Tool, kept for vertical drills.
	/// </summary>
	CToolDrillV GetDrillV_Tool()
	{
		if(null == m_Tools_DrillV)
			m_Tools_DrillV = new CToolDrillV[ 5 ]; 
		
		m_Tools_DrillV_Index++;
		if(5 <= m_Tools_DrillV_Index)
			m_Tools_DrillV_Index = 0;
		
		if(null == m_Tools_DrillV[ m_Tools_DrillV_Index ])
		{
			GameObject goDrillV = Instantiate(m_fxTools[ 3 ]);
			m_Tools_DrillV[ m_Tools_DrillV_Index ] = goDrillV.GetComponent<CToolDrillV>();
		}
		else
			m_Tools_DrillV[ m_Tools_DrillV_Index ].gameObject.SetActive(true);
		
		return m_Tools_DrillV[ m_Tools_DrillV_Index ];
	}

	/// <summary>
	/// Req the destroy vertical blocks.
	/// </summary>
	/// <returns><c>true</c>, if destroy vertical blocks was reqed, <c>false</c> otherwise.</returns>
	/// <param name="iCol">Col.</param>
	/// <param name="iRow">Row.</param>
	public bool ReqDestroyVerticalBlocks(int iCol, int iRow, int iToolRank = 0)
	{
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return false;

		m_iIsOnToolMode++;

		// start position
		Vector3 posStart = GetGridPos(iCol, iRow);
		posStart = m_LevelBoard.transform.TransformPoint( posStart );
		// The drill starts at a fixed world Y and travels down the column.
		posStart.y = 0.7f;

		// Only one vertical drill is launched. Rank sets its block count, and the default is 4.
		int iBlockCount = 4;
		int iVLineCount = 1;
		switch(iToolRank)
		{
		case 1: iBlockCount = 4; break;
		case 2: iBlockCount = 6; break;
		case 3: iBlockCount = 8; break;
		case 4: iBlockCount = 5; iVLineCount = 2; break;
		case 5: iBlockCount = 6; iVLineCount = 2; break;
		case 6: iBlockCount = 8; iVLineCount = 2; break;
		}

		CToolDrillV toolDrillV = GetDrillV_Tool();
		toolDrillV.transform.position = posStart;
		toolDrillV.BlockCount = iBlockCount;
		StartCoroutine( toolDrillV.CoMoveDrillV(iCol, iRow) );

		m_asSoundEffect.PlayOneShot(m_acDrill);
		return true;
	}

	/// <summary>
	/// Reqs the fan.
	/// </summary>
	/// <returns><c>true</c>, if fan was reqed, <c>false</c> otherwise.</returns>
	/// <param name="iCol">Col.</param>
	/// <param name="iRow">Row.</param>
	public bool ReqFan(int iCol, int iRow)
	{
		// The fan is spawned at a fixed position and always reports success.
		Vector3 posFan = new Vector3(0f, -1f, 0f);
		Instantiate(m_ToolFan, posFan, Quaternion.identity);
		return true;
	}

	/// <summary>
	/// Req the destroy area blocks.
	/// </summary>
	/// <returns><c>true</c>, if destroy area blocks was reqed, <c>false</c> otherwise.</returns>
	/// <param name="iCol">Col.</param>
	/// <param name="iRow">Row.</param>
	public bool ReqDestroyAreaBlocks(int iCol, int iRow, int iToolRank = 0)
	{
		// Only checks the bounds, then starts the area destruction coroutine and returns true.
		if(0 > iCol || m_iCols <= iCol || 0 > iRow || m_iRows <= iRow)
			return false;

		StartCoroutine(CoDestroyAreaBlocks(iCol, iRow, iToolRank));
		
		return true;
	}
}
