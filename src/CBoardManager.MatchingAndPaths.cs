/*
 * Runs the board's block clearing, group matching, path search and mission checks. A request on a
 * cell goes through ReqDestroyConnectedBlocks, which flood-fills same-coloured neighbours with
 * GetConnectedBlocks into one of 64 rotating lists. A group of two or more goes to
 * CoDestroyConnectedBlocks, which flinches the blocks, destroys them, then applies splash damage.
 * The tool coroutines clear cells at offsets from the bomb tables and tally cleared blocks by
 * colour for score and energy; they hold m_iIsOnToolMode raised while running, so
 * CoCheck_TreasureSet_MissionComplete_After bails out. FindPath runs a capped A* search that
 * stores scores on grid pieces and clears them before returning.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CBoardManager : MonoBehaviour
{
	/// <summary>
	/// Clears the cells at the offsets in row 2 of BombTableX/Y around (iCol, iRow), then grants
	/// score and per-colour energy. m_iIsOnToolMode is raised for the whole run and lowered only at
	/// the end, so any new early exit must lower it too.
	/// </summary>
	private System.Collections.IEnumerator CoMagicDestroyArea( int iCol, int iRow )
	{
		m_iIsOnToolMode++;

		// Tallies for colours 1 to 5 only; a block of any other colour still counts in
		// iDestroyCount but earns no energy.
		int iColor1 = 0;
		int iColor2 = 0;
		int iColor3 = 0;
		int iColor4 = 0;
		int iColor5 = 0;

		// GetGridPos gives a position local to the level board, so it is turned into world space
		// before the effects are spawned there.
		Vector3 posStart = GetGridPos( iCol, iRow );
		posStart = m_LevelBoard.transform.TransformPoint( posStart );
		posStart.z = -1f;

		// Only the first nine offsets of the table row are visited; BombTableCount is not
		// consulted here.
		int iCount = 9;

		PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxMagicFireReady, posStart, Quaternion.identity );

		// The ready effect plays for 0.4 seconds before the fire effect and the clearing.
		yield return new WaitForSeconds( 0.4f );

		PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxMagicFire, posStart, Quaternion.identity );

		int iDestroyCount = 0;

		for( int i = 0; iCount > i; i++ )
		{
			int iCol1 = ( BombTableX[ 2, i ] + iCol );
			int iRow1 = ( BombTableY[ 2, i ] + iRow );
			
			// Cells below ScreenRow_Bottom are skipped; cells off the grid return null from
			// GetGridPiece, which covers the other edges.
			if( ScreenRow_Bottom > iRow1 )
			{
				continue;
			}
			
			CGridPiece gp = GetGridPiece( iCol1, iRow1 );
			
			if( null != gp )
			{
				CBlockPiece bp = gp.m_CBlockPiece;
				
				if( null != bp )
				{
					if( null != bp.m_CBlockBase )
					{
						// Frozen blocks still get CoDestroyBlock below but add nothing to score or
						// energy. Example: nine offsets, two off the grid, one frozen, four of
						// colour 1 and two of colour 3 give GetScorePoint(pos, 6),
						// ReqGetEnergy(pos, 4, 1) and ReqGetEnergy(pos, 2, 3).
						if( 0 == bp.m_iFrozenLevel )
						{
							iDestroyCount++;

							switch( bp.m_iBlockColor )
							{
							case 1:
								iColor1++;
								break;

							case 2:
								iColor2++;
								break;

							case 3:
								iColor3++;
								break;

							case 4:
								iColor4++;
								break;

							case 5:
								iColor5++;
								break;
							}
						}

						StartCoroutine( bp.CoDestroyBlock( 1 ) );
					}
				}
			}
		}

		PlaySound_Magic9Block();

		// Splash entries are discarded here rather than applied, unlike CoDestroyConnectedBlocks,
		// which runs ReqSplashDamageBlocks.
		m_lstSplashDamageBlocks.Clear();

		// Waits at least one frame after the destroy coroutines start before score and energy are
		// granted.
		yield return new WaitForSeconds( 0.01f );

		if( 0 < iDestroyCount )
		{
			// Score gets the board-local position; energy gets the world position computed next.
			Vector3 pos = GetGridPos( iCol, iRow );
			CGameManager.THIS.GetScorePoint( pos, iDestroyCount );
			pos = THIS.m_LevelBoard.transform.TransformPoint( pos );

			if( 0 < iColor1 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor1, 1 );
			}

			if( 0 < iColor2 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor2, 2 );
			}

			if( 0 < iColor3 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor3, 3 );
			}

			if( 0 < iColor4 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor4, 4 );
			}

			if( 0 < iColor5 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor5, 5 );
			}
		}

		m_iIsOnToolMode--;

		ReqGravityWork( true, 0f );
	}

	/// <summary>
	/// Same flow as CoMagicDestroyArea, but the area comes from row iToolRank - 1 of the bomb
	/// tables with its length from BombTableCount. iToolRank is 1-based: rank 1 reads row 0, and
	/// rank 0 would index out of range.
	/// </summary>
	private System.Collections.IEnumerator CoDestroyAreaBlocks( int iCol, int iRow, int iToolRank )
	{
		m_iIsOnToolMode++;

		int iColor1 = 0;
		int iColor2 = 0;
		int iColor3 = 0;
		int iColor4 = 0;
		int iColor5 = 0;

		Vector3 posStart = GetGridPos( iCol, iRow );
		posStart = m_LevelBoard.transform.TransformPoint( posStart );
		posStart.z = 2f;

		PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxToolBombTween, posStart, Quaternion.identity );

		int iCount = BombTableCount[ iToolRank - 1 ];

		// The first pass only marks each target cell with a ready effect. It includes cells below
		// the visible bottom row, which the clearing pass skips.
		for( int i = 0; iCount > i; i++ )
		{
			int iCol1 = ( BombTableX[ iToolRank - 1, i ] + iCol );
			int iRow1 = ( BombTableY[ iToolRank - 1, i ] + iRow );
			
			CGridPiece gp = GetGridPiece( iCol1, iRow1 );
			
			if( null != gp )
			{
				CBlockPiece bp = gp.m_CBlockPiece;
				
				if( null != bp )
				{
					if( null != bp.m_CBlockBase )
					{
						PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxToolBombReady, bp.m_CBlockBase.transform.position, Quaternion.identity );
					}
				}
			}
		}

		// The ready effects play for 0.55 seconds before the shake, explosion and clearing.
		yield return new WaitForSeconds( 0.55f );

		// The camera is shaken on both axes with two repeats. The end of this coroutine sets it
		// back to (0, 0, -1), so that must be its normal position.
		LeanTween.moveX( m_camMain.gameObject, 0.025f, 0.03f ).setEase( LeanTweenType.easeShake ).setRepeat( 2 );
		LeanTween.moveY( m_camMain.gameObject, 0.025f, 0.03f ).setEase( LeanTweenType.easeShake ).setRepeat( 2 );

		PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxToolBombExplosion, posStart, Quaternion.identity );

		int iDestroyCount = 0;

		// The clearing pass has the same skip, frozen and colour rules as CoMagicDestroyArea.
		for( int i = 0; iCount > i; i++ )
		{
			int iCol1 = ( BombTableX[ iToolRank - 1, i ] + iCol );
			int iRow1 = ( BombTableY[ iToolRank - 1, i ] + iRow );

			if( ScreenRow_Bottom > iRow1 )
			{
				continue;
			}
			
			CGridPiece gp = GetGridPiece( iCol1, iRow1 );
			
			if( null != gp )
			{
				CBlockPiece bp = gp.m_CBlockPiece;
				
				if( null != bp )
				{
					if( null != bp.m_CBlockBase )
					{
						if( 0 == bp.m_iFrozenLevel )
						{
							iDestroyCount++;

							switch( bp.m_iBlockColor )
							{
							case 1:
								iColor1++;
								break;
								
							case 2:
								iColor2++;
								break;
								
							case 3:
								iColor3++;
								break;
								
							case 4:
								iColor4++;
								break;
								
							case 5:
								iColor5++;
								break;
							}
						}

						StartCoroutine( bp.CoDestroyBlock( 1 ) );
					}
				}
			}
		}

		m_asSoundEffect.PlayOneShot( m_acBomb );

		m_lstSplashDamageBlocks.Clear();

		yield return new WaitForSeconds( 0.01f );

		if( 0 < iDestroyCount )
		{
			Vector3 pos = GetGridPos( iCol, iRow );
			CGameManager.THIS.GetScorePoint( pos, iDestroyCount );
			pos = THIS.m_LevelBoard.transform.TransformPoint( pos );

			if( 0 < iColor1 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor1, 1 );
			}

			if( 0 < iColor2 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor2, 2 );
			}

			if( 0 < iColor3 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor3, 3 );
			}

			if( 0 < iColor4 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor4, 4 );
			}

			if( 0 < iColor5 )
			{
				CGameManager.THIS.ReqGetEnergy( pos, iColor5, 5 );
			}
		}

		// Sets the camera back to the position the shake moved it from.
		m_camMain.transform.position = new Vector3( 0f, 0f, -1f );

		m_iIsOnToolMode--;

		ReqGravityWork( true, 0f );
	}

	/// <summary>
	/// Returns true when something is destroyed. An item block is destroyed alone; any other block
	/// needs a connected same-colour group of at least two. When bAfterMove is false, a move is
	/// spent and m_iReqMovesWork raised; when true, neither happens.
	/// </summary>
	public bool ReqDestroyConnectedBlocks( int iCol, int iRow, bool bAfterMove = false )
	{
		if( ( 0 > iCol ) || ( m_iCols <= iCol ) || ( 0 > iRow ) || ( m_iRows <= iRow ) )
		{
			Debug.Log( "ReqDestroyConnectedBlocks : Out of Index" );
			return ( false );
		}

		// m_GridPieces is indexed directly after the range check, so every cell is expected to
		// hold a grid piece; GetBlockPiece, by contrast, checks for null.
		CBlockPiece bpTarget = m_GridPieces[ iCol, iRow ].m_CBlockPiece;

		if( null == bpTarget )
		{
			return ( false );
		}

		// A frozen or polluted start block returns false with no move spent and no feedback.
		if( bpTarget.m_iFrozenLevel > 0 || bpTarget.m_iPollutionLevel > 0 )
		{
			return ( false );
		}

		if( bpTarget.BlockType == CBlockPiece.eBlockType.eItem )
		{
			if( false == bAfterMove )
			{
				m_iReqMovesWork++;
			}

			StartCoroutine( bpTarget.CoDestroyBlock( 1 ) ); 
			
			if( false == bAfterMove )
			{
				CGameManager.THIS.LeftMoves--;
			}

			return ( true );
		}
		else
		{
			// Rotates through 64 lists, so a group still being destroyed by an earlier
			// CoDestroyConnectedBlocks keeps its list while a new group is gathered. Example: an
			// index of 62 becomes 63, and 63 pre-increments to 64, fails the test and wraps to 0.
			m_iIndexConnectedBlocks = ( ( ++m_iIndexConnectedBlocks < 64 ) ? m_iIndexConnectedBlocks : 0 );
			int iIndex = m_iIndexConnectedBlocks;
			m_lstConnectedBlocks[ iIndex ].Clear();
			GetConnectedBlocks( ref m_lstConnectedBlocks[ iIndex ], iCol, iRow, bpTarget.m_iBlockColor );
			int iConnectedBlockCount = m_lstConnectedBlocks[ iIndex ].Count;

			// A lone block is not a match. It gets NotMatched feedback, and after a move gravity
			// is still requested so the board settles.
			if( 2 <= iConnectedBlockCount )
			{
				int iColor = bpTarget.m_iBlockColor;
				m_iLastDestroyedConnectedBlockCount = iConnectedBlockCount;

				if( false == bAfterMove )
				{
					m_iReqMovesWork++;
				}

				if( false == bAfterMove )
				{
					CGameManager.THIS.LeftMoves--;
				}

				StartCoroutine( CoDestroyConnectedBlocks( iIndex ) );

				// Score is placed in UI-root space, while energy uses the block's world position.
				Vector3 posTarget = CGameManager.THIS.m_UIRoot.transform.InverseTransformPoint( bpTarget.m_BlockBase.transform.position );
				CGameManager.THIS.ReqGetEnergy( bpTarget.m_BlockBase.transform.position, iConnectedBlockCount, iColor );
				CGameManager.THIS.GetScorePoint( posTarget, iConnectedBlockCount );
			}
			else
			{
				bpTarget.m_CBlockBase.NotMatched();

				if( bAfterMove )
				{
					ReqGravityWork( true );
				}
				
				return ( false );
			}
		}

		return ( true );
	}

	/// <summary>
	/// Turns one eligible block into an item once the create-item effect finishes. A block already
	/// stored in m_bpSelectedRandomItem is reused instead of a random pick. m_iOnCreateRandomItem
	/// counts running instances and is clamped at zero.
	/// </summary>
	public System.Collections.IEnumerator CoCreateRandomItem( int iRandomItemIndex, Vector3 posStart )
	{
		m_iOnCreateRandomItem++;

		m_lstRandomItem.Clear();
		
		if( null == m_bpSelectedRandomItem )
		{
			CBlockPiece bp = null;
			
			// Eligible blocks lie in the visible rows and are moveable, breakable, without an
			// item, coloured, not frozen, not polluted and not being destroyed.
			for( int iCol = 0; iCol < m_iCols; iCol++ )
			{
				for( int iRow = ScreenRow_Bottom; iRow <= ScreenRow_Top; iRow++ )
				{
					bp = GetBlockPiece( iCol, iRow );
					
					if( null != bp )
					{
						if( true == bp.IsMoveable && true == bp.IsBreakable && false == bp.HasBlockItem && 0 < bp.m_iBlockColor && 0 >= bp.m_iFrozenLevel && 0 == bp.m_iPollutionLevel && false == bp.m_bOnDestroying )
						{
							m_lstRandomItem.Add( bp );
						}
					}
				}
			}
			
			// If nothing qualifies, no item is made, but the counter and the gravity request are
			// still handled.
			if( 0 < m_lstRandomItem.Count )
			{
				int iIndex = UnityEngine.Random.Range( 0, m_lstRandomItem.Count );
				m_bpSelectedRandomItem = m_lstRandomItem[ iIndex ];
			}
		}

		if( null != m_bpSelectedRandomItem )
		{
			m_bpSelectedRandomItem.m_eItemId = CGameManager.THIS.GetRandomItemId( iRandomItemIndex );
			CGameManager.THIS.UpdateRandomItem( iRandomItemIndex );

			yield return StartCoroutine( CGameManager.THIS.CoShowCreateItemEffect( posStart, m_bpSelectedRandomItem ) );

			// Checked again after the effect because the field is shared, and another instance of
			// this coroutine sets it to null when it finishes.
			if( null != m_bpSelectedRandomItem )
			{
				m_bpSelectedRandomItem.CreateBlockItem();
			}
		}

		// Cleared so the next call picks a fresh block.
		m_bpSelectedRandomItem = null;

		m_iOnCreateRandomItem--;
		
		if( 0 > m_iOnCreateRandomItem )
		{
			m_iOnCreateRandomItem = 0;
		}
		
		ReqGravityWork( true );
	}

	/// <summary>
	/// Recursive four-way flood fill that adds every block of iBlockColor reachable from (iCol,
	/// iRow). It stops at grid bounds, at rows outside
	/// ScreenRow_Bottom..ConnectedBlocks_ScreenRow_Top, and at empty, dying, unbreakable,
	/// unmovable, frozen, colourless or other-coloured blocks. Recursion depth can reach the group
	/// size.
	/// </summary>
	private void GetConnectedBlocks( ref List<CBlockPiece> lstConnectedBlocks, int iCol, int iRow, int iBlockColor )
	{
		if( ( 0 > iCol ) || ( m_iCols <= iCol ) || ( 0 > iRow ) || ( m_iRows <= iRow ) || ( ConnectedBlocks_ScreenRow_Top < iRow ) || ( ScreenRow_Bottom > iRow ) )
		{
			return;
		}

		if( true == m_GridPieces[ iCol, iRow ].m_bIsEmpty )
		{
			return;
		}

		CBlockPiece bp = m_GridPieces[ iCol, iRow ].m_CBlockPiece;

		if( null == bp )
		{
			return;
		}

		if( true == bp.m_bOnDestroying || false == bp.IsBreakable || false == bp.IsMoveable )
		{
			return;
		}

		if( 0 < bp.m_iFrozenLevel )
		{
			return;
		}

		if( 0 == bp.m_iBlockColor )
		{
			return;
		}

		if( bp.m_iBlockColor != iBlockColor )
		{
			return;
		}

		// The Contains check stops revisits and ends the recursion. Example: reds at (2,5), (3,5)
		// and (3,6) fill the list with three blocks, and stepping back from (3,6) to (3,5) returns
		// here.
		if( true == lstConnectedBlocks.Contains( bp ) )
		{
			return;
		}

		lstConnectedBlocks.Add( bp );

		GetConnectedBlocks( ref lstConnectedBlocks, iCol - 1, iRow, iBlockColor );
		GetConnectedBlocks( ref lstConnectedBlocks, iCol + 1, iRow, iBlockColor );
		GetConnectedBlocks( ref lstConnectedBlocks, iCol, iRow - 1, iBlockColor );
		GetConnectedBlocks( ref lstConnectedBlocks, iCol, iRow + 1, iBlockColor );
	}

	/// <summary>
	/// Collects a treasure-set piece. It lowers the remaining count for the piece's type, drops it
	/// from m_lstTreasureSet, plays effects, and after 0.33 seconds hides and removes the block and
	/// sends a map effect toward the mission target.
	/// </summary>
	private System.Collections.IEnumerator CoGetTreasureSet( CBlockPiece bp )
	{
		// The gravity counter is raised at once, so the board takes another gravity pass while the
		// piece is collected; ReqGravityWork at the end asks for one more.
		m_iReqGravityWork++;

		Vector3 pos = bp.m_CBlockBase.transform.position;

		CBlockPiece.eBlockType eBlockType = bp.BlockType;

		PlaySound_TakeMission();

		// Types other than the eight treasure-set kinds change no count but still get the effects
		// and removal.
		switch( eBlockType )
		{
		case CBlockPiece.eBlockType.eTreasureSet2_1:
			LeftTreasureSetCount_21--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}

			break;
			
		case CBlockPiece.eBlockType.eTreasureSet2_2:
			LeftTreasureSetCount_22--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}

			break;
			
		case CBlockPiece.eBlockType.eTreasureSet2_3:
			LeftTreasureSetCount_23--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}

			break;
			
		case CBlockPiece.eBlockType.eTreasureSet2_4:
			LeftTreasureSetCount_24--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}

			break;

		case CBlockPiece.eBlockType.eTreasureSet4_1:
			LeftTreasureSetCount_41--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}
			
			break;
			
		case CBlockPiece.eBlockType.eTreasureSet4_2:
			LeftTreasureSetCount_42--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}
			
			break;
			
		case CBlockPiece.eBlockType.eTreasureSet4_3:
			LeftTreasureSetCount_43--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}
			
			break;
			
		case CBlockPiece.eBlockType.eTreasureSet4_4:
			LeftTreasureSetCount_44--;
			
			if( true == m_lstTreasureSet.Contains( bp ) )
			{
				m_lstTreasureSet.Remove( bp );
			}
			
			break;
		}

		PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxGetTreasure[ 0 ], pos, Quaternion.identity );

		// A raised sorting order keeps the piece drawn above its neighbours during the pause.
		bp.m_BlockBase.SetSprite( "Block_Treasuremap_2" );
		bp.m_BlockBase.SortingOrder = 999;

		yield return new WaitForSeconds( 0.33f );

		bp.m_CBlockBase.GetComponent<Renderer>().enabled = false;

		bp.ReqRemoveBlock();

		Transform tsfGetTreasureMap = PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( m_fxGetTreasureMap, pos, Quaternion.identity );
		tsfGetTreasureMap.GetComponent<CGetTreasureTween>().GetTreasureTween( m_posMissionTarget.position );

		// The mission is requested before gravity.
		ReqGetMission();

		ReqGravityWork( true );
	}

	/// <summary>
	/// Destroys the group in m_lstConnectedBlocks[iIndex] in two phases: each block is selected and
	/// flinched, then after c_fScrollDownTime each gets CoDestroyBlock.
	/// m_bIsOnConnectedBlockDestroyed makes CoCheck_TreasureSet_MissionComplete_After bail out
	/// until the end.
	/// </summary>
	private System.Collections.IEnumerator CoDestroyConnectedBlocks( int iIndex )
	{
		m_bIsOnConnectedBlockDestroyed = true;
		
		int iConnectedBlockCount = m_lstConnectedBlocks[ iIndex ].Count;
		
		if( 2 > iConnectedBlockCount )
		{
			yield break;
		}
		
		PlaySound_BlockHit();
		
		CBlockPiece bp = null;
		
		for( int i = 0; iConnectedBlockCount > i; i++ )
		{
			bp = m_lstConnectedBlocks[ iIndex ][ i ];
			
			if( null != bp )
			{
				if( null != bp.m_CBlockBase )
				{
					bp.Selected = true;
					StartCoroutine( bp.m_CBlockBase.CoReqFlinch() );
				}
			}
		}
		
		yield return new WaitForSeconds( c_fScrollDownTime );
		
		// Emptied before the blocks are destroyed, so ReqSplashDamageBlocks later handles only
		// entries added after this point.
		m_lstSplashDamageBlocks.Clear();
		
		for( int i = 0; iConnectedBlockCount > i; i++ )
		{
			bp = m_lstConnectedBlocks[ iIndex ][ i ];
			
			if( null != bp )
			{
				if( null != bp.m_CBlockBase )
				{
					StartCoroutine( bp.CoDestroyBlock( 1 ) );
				}
			}
		}
		
		// Waits one frame after starting the destroy coroutines before splash damage is applied.
		yield return null;
		
		ReqSplashDamageBlocks();
		
		yield return new WaitForSeconds( 0.02f );
		
		m_bIsOnConnectedBlockDestroyed = false;
		
		ReqGravityWork( true );
	}

	/// <summary>
	/// For groups of seven or more, finds other-coloured blocks enclosed by the group inside its
	/// bounding box. It adds them to m_lstClosedBlocks and returns that list's count; smaller
	/// groups return 0.
	/// </summary>
	private int GetClosedBlocks( int iIndex )
	{
		int iClosedCount = 0;

		int iConnectCount = m_lstConnectedBlocks[ iIndex ].Count;

		if( 7 > iConnectCount )
		{
			return ( 0 );
		}

		m_lstOpenedGroupBlocks.Clear();

		// The bounding box is seeded from the first member without a null check; later members
		// count only if they still have a block base.
		int iMinCol = m_lstConnectedBlocks[ iIndex ][ 0 ].m_iCol;
		int iMaxCol = m_lstConnectedBlocks[ iIndex ][ 0 ].m_iCol;
		int iMinRow = m_lstConnectedBlocks[ iIndex ][ 0 ].m_iRow;
		int iMaxRow = m_lstConnectedBlocks[ iIndex ][ 0 ].m_iRow;

		int iBlockColor = m_lstConnectedBlocks[ iIndex ][ 0 ].m_iBlockColor;

		CBlockPiece bp = null;

		for( int i = 1; i < iConnectCount; i++ )
		{
			bp = m_lstConnectedBlocks[ iIndex ][ i ];
			
			if( null != bp )
			{
				if( null != bp.m_CBlockBase )
				{
					iMinCol = Mathf.Min( iMinCol, bp.m_iCol );
					iMaxCol = Mathf.Max( iMaxCol, bp.m_iCol );
					iMinRow = Mathf.Min( iMinRow, bp.m_iRow );
					iMaxRow = Mathf.Max( iMaxRow, bp.m_iRow );
				}
			}
		}

		// Only cells strictly inside the box are examined. Example: columns 2..4 leave only column
		// 3, and a group spanning two columns has no interior.
		for( int iCol = ( iMinCol + 1 ); iCol < iMaxCol; iCol++ )
		{
			for( int iRow = ( iMinRow + 1 ); iRow < iMaxRow; iRow++ )
			{
				if( true == m_GridPieces[ iCol, iRow ].m_bIsEmpty )
				{
					continue;
				}

				if( true == m_GridPieces[ iCol, iRow ].m_bIsClosed )
				{
					continue;
				}

				bp = m_GridPieces[ iCol, iRow ].m_CBlockPiece;

				if( null == bp )
				{
					continue;
				}

				if( null == bp.m_CBlockBase )
				{
					continue;
				}

				if( true == m_lstClosedBlocks.Contains( bp ) || true == m_lstOpenedGroupBlocks.Contains( bp ) )
				{
					continue;
				}
				
				if( bp.m_iBlockColor == iBlockColor )
				{
					continue;
				}

				// A single block counts as closed when all four neighbours exist and have the
				// group colour; those neighbours need not be members of the group.
				m_bpNeighbor[ 0 ] = GetBlockPiece( iCol - 1, iRow );
				m_bpNeighbor[ 1 ] = GetBlockPiece( iCol + 1, iRow );
				m_bpNeighbor[ 2 ] = GetBlockPiece( iCol, iRow + 1 );
				m_bpNeighbor[ 3 ] = GetBlockPiece( iCol, iRow - 1 );

				bool bIsClosedBlock = true;

				for( int i = 0; i < 4; i++ )
				{
					if( null == m_bpNeighbor[ i ] || iBlockColor != m_bpNeighbor[ i ].m_iBlockColor )
					{
						bIsClosedBlock = false;
						break;
					}
				}

				if( true == bIsClosedBlock )
				{
					m_lstClosedBlocks.Add( bp );
					continue;
				}

				// Otherwise a chain is walked for up to iConnectCount steps. Each step moves to
				// the first unvisited other-coloured neighbour inside the inclusive box, so only
				// one branch is followed.
				m_lstClosedGroupBlocks.Clear();
				m_lstClosedGroupBlocks.Add( bp );

				for( int i = 0; i < iConnectCount; i++ )
				{
					m_bpNeighbor[ 0 ] = GetBlockPiece( bp.m_iCol - 1, bp.m_iRow );
					m_bpNeighbor[ 1 ] = GetBlockPiece( bp.m_iCol + 1, bp.m_iRow );
					m_bpNeighbor[ 2 ] = GetBlockPiece( bp.m_iCol, bp.m_iRow + 1 );
					m_bpNeighbor[ 3 ] = GetBlockPiece( bp.m_iCol, bp.m_iRow - 1 );

					for( int j = 0; j < 4; j++ )
					{
						if( null == m_bpNeighbor[ j ] )
						{
							continue;
						}

						if( false == m_lstClosedGroupBlocks.Contains( m_bpNeighbor[ j ] )  &&
						    false == m_lstClosedBlocks.Contains( m_bpNeighbor[ j ] ) &&
						    false == m_lstOpenedGroupBlocks.Contains( m_bpNeighbor[ j ] ) &&
						    iBlockColor != m_bpNeighbor[ j ].m_iBlockColor &&
						    iMinCol <= m_bpNeighbor[ j ].m_iCol && iMaxCol >= m_bpNeighbor[ j ].m_iCol &&
						    iMinRow <= m_bpNeighbor[ j ].m_iRow && iMaxRow >= m_bpNeighbor[ j ].m_iRow )
						{
							m_lstClosedGroupBlocks.Add( m_bpNeighbor[ j ] );
							bp = m_bpNeighbor[ j ];
							break;
						}
					}
				}

				// A chain of two or more is closed only if every neighbour of every member has the
				// group colour or is in the chain. A missing neighbour at the grid edge or an
				// empty cell makes it open. Open members go to m_lstOpenedGroupBlocks so later
				// cells skip them; a lone block that failed the single-block check is recorded in
				// neither list.
				if( 2 <= m_lstClosedGroupBlocks.Count )
				{
					bool bClosed = true;

					for( int i = 0; i < m_lstClosedGroupBlocks.Count; i++ )
					{
						bp = m_lstClosedGroupBlocks[ i ];
						
						m_bpNeighbor[ 0 ] = GetBlockPiece( bp.m_iCol - 1, bp.m_iRow );
						m_bpNeighbor[ 1 ] = GetBlockPiece( bp.m_iCol + 1, bp.m_iRow );
						m_bpNeighbor[ 2 ] = GetBlockPiece( bp.m_iCol, bp.m_iRow + 1 );
						m_bpNeighbor[ 3 ] = GetBlockPiece( bp.m_iCol, bp.m_iRow - 1 );

						for( int j = 0; j < 4; j++ )
						{
							if( null == m_bpNeighbor[ j ] ||
							    ( ( iBlockColor != m_bpNeighbor[ j ].m_iBlockColor ) && ( false == m_lstClosedGroupBlocks.Contains( m_bpNeighbor[ j ] ) ) ) )
							{
								bClosed = false;
								break;
							}
						}
					}

					if( true == bClosed )
					{
						for( int i = 0; i < m_lstClosedGroupBlocks.Count; i++ )
						{
							if( false == m_lstClosedBlocks.Contains( m_lstClosedGroupBlocks[ i ] ) )
							{
								m_lstClosedBlocks.Add( m_lstClosedGroupBlocks[ i ] );
							}
						}
					}
					else
					{
						for( int i = 0; i < m_lstClosedGroupBlocks.Count; i++ )
						{
							if( false == m_lstOpenedGroupBlocks.Contains( m_lstClosedGroupBlocks[ i ] ) )
							{
								m_lstOpenedGroupBlocks.Add( m_lstClosedGroupBlocks[ i ] );
							}
						}
					}
				}
			}
		}

		// m_lstClosedBlocks is not cleared in this method, so the count includes blocks it already
		// held; only m_lstOpenedGroupBlocks is reset at the start.
		return ( m_lstClosedBlocks.Count );
	}

	/// <summary>
	/// Splash rules for each listed block still alive and not being destroyed: a frozen block loses
	/// one frozen level; otherwise a colourless stone or any fog is destroyed; every other block is
	/// untouched. The list is not cleared here.
	/// </summary>
	void ReqSplashDamageBlocks()
	{
		CBlockPiece bp;

		for( int i = 0; i < m_lstSplashDamageBlocks.Count; i++ )
		{
			bp = m_lstSplashDamageBlocks[ i ];
			
			if( null != bp )
			{
				if( null != bp.m_CBlockBase )
				{
					if( false == bp.m_bOnDestroying )
					{
						if( 0 < bp.m_iFrozenLevel )
						{
							bp.ReqDestroyFrozenLevel( 1 );
						}
						else if( ( CBlockPiece.eBlockType.eStone == bp.BlockType && 0 == bp.m_iBlockColor ) ||
						         ( CBlockPiece.eBlockType.eFog == bp.BlockType ) )
						{
							StartCoroutine( bp.CoDestroyBlock( 1 ) );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null outside the grid, which the area tools rely on as their bounds check for table
	/// offsets.
	/// </summary>
	public CGridPiece GetGridPiece( int iCol, int iRow )
	{
		if( ( 0 > iCol ) || ( m_iCols <= iCol ) || ( 0 > iRow ) || ( m_iRows <= iRow ) )
		{
			return ( null );
		}

		return ( m_GridPieces[ iCol, iRow ] );
	}

	/// <summary>
	/// Returns null both outside the grid and when the cell has no grid piece.
	/// </summary>
	public CBlockPiece GetBlockPiece( int iCol, int iRow )
	{
		if( ( 0 > iCol ) || ( m_iCols <= iCol ) || ( 0 > iRow ) || ( m_iRows <= iRow ) )
		{
			return ( null );
		}
		
		CGridPiece gp = null;
		
		gp = m_GridPieces[ iCol, iRow ];
		
		if( null == gp )
		{
			return ( null );
		}
		
		return ( gp.m_CBlockPiece );
	}

	/// <summary>
	/// Follows m_Parent links back from the goal and inserts each piece at the front, so the list
	/// runs start to goal. Example: goal C with parent B, and B with parent start A, gives [A, B,
	/// C]. The walk stops at the start or at a null parent.
	/// </summary>
	public void ReConstructPath( ref List<CGridPiece> lstFindPath, ref CGridPiece gridStart, ref CGridPiece gridGoal )
	{
		CGridPiece dst = gridGoal;
		lstFindPath.Clear();
		
		while( null != dst )
		{
			lstFindPath.Insert( 0, dst );
			
			if( gridStart == dst )
			{
				break;
			}
			
			dst = dst.m_AStarValue.m_Parent;
		}
	}

	/// <summary>
	/// A* search over four-way neighbours. Returns false if either end is null or closed, or if the
	/// goal is not reached within 64 expansions. Each step costs 10 while the heuristic counts
	/// single cells, so the estimate stays below the true cost.
	/// </summary>
	public bool FindPath( ref List<CGridPiece> lstFindPath, CGridPiece gpStart, CGridPiece gpGoal )
	{
		if( null == gpStart || null == gpGoal )
		{
			Debug.Log ("null == gpStart || null == gpGoal");
			return ( false );
		}
		
		if( true == gpStart.IsClosed() || true == gpGoal.IsClosed() )
		{
			return ( false );
		}
		
		CGridPiece bestDst = null;
		bool bResult = false;

		lstFindPath.Clear();
		
		m_lstOpenSet.Clear();
		m_lstCloseSet.Clear();
		m_lstOpenSet.Add( gpStart );
		gpStart.m_AStarValue.m_iGScore = 0;
		gpStart.m_AStarValue.m_iFScore = gpStart.m_AStarValue.m_iGScore + HeuristicCostEstimate( gpStart, gpGoal );
		
		int iCount = 0;
		
		while( 0 < m_lstOpenSet.Count )
		{
			// After 64 expansions the search gives up and returns false, even if the goal could
			// still be reached.
			iCount++;
			if( 64 < iCount )
			{
				break;
			}
			
			// The open set is fully sorted by f-score on each expansion, and its first entry is
			// taken as the best.
			m_lstOpenSet.Sort( delegate( CGridPiece x, CGridPiece y )
			{
				return ( x.m_AStarValue.m_iFScore.CompareTo( y.m_AStarValue.m_iFScore ) );
			} );
			
			bestDst = m_lstOpenSet[ 0 ];
			
			// The goal is matched by coordinates, not by reference.
			if( bestDst.m_iCol == gpGoal.m_iCol && bestDst.m_iRow == gpGoal.m_iRow )
			{
				ReConstructPath( ref lstFindPath, ref gpStart, ref bestDst );
				bResult = true;
				break;
			}
			
			m_lstOpenSet.Remove( bestDst );
			m_lstCloseSet.Add( bestDst );
			
			m_gpNeighbor[ 0 ] = GetGridPiece( bestDst.m_iCol - 1, bestDst.m_iRow );
			m_gpNeighbor[ 1 ] = GetGridPiece( bestDst.m_iCol + 1, bestDst.m_iRow );
			m_gpNeighbor[ 2 ] = GetGridPiece( bestDst.m_iCol, bestDst.m_iRow + 1 );
			m_gpNeighbor[ 3 ] = GetGridPiece( bestDst.m_iCol, bestDst.m_iRow - 1 );
			
			for( int i = 0; i < 4; i++ )
			{
				if( null == m_gpNeighbor[ i ] )
				{
					continue;
				}
				
				if( true == m_gpNeighbor[ i ].IsClosed() )
				{
					continue;
				}
				
				if( true == m_lstCloseSet.Contains( m_gpNeighbor[ i ] ) )
				{
					continue;
				}
				
				int iTempG = bestDst.m_AStarValue.m_iGScore + 10;
				
				// A neighbour gets a new parent and scores when it is first seen or when this
				// route gives it a lower g-score.
				if( ( false == m_lstOpenSet.Contains( m_gpNeighbor[ i ] ) ) || ( iTempG < m_gpNeighbor[ i ].m_AStarValue.m_iGScore ) )
				{
					m_gpNeighbor[ i ].m_AStarValue.m_Parent = bestDst;
					m_gpNeighbor[ i ].m_AStarValue.m_iGScore = iTempG;
					m_gpNeighbor[ i ].m_AStarValue.m_iFScore = m_gpNeighbor[ i ].m_AStarValue.m_iGScore + HeuristicCostEstimate( m_gpNeighbor[ i ], gpGoal );
					
					if( false == m_lstOpenSet.Contains( m_gpNeighbor[ i ] ) )
					{
						m_lstOpenSet.Add( m_gpNeighbor[ i ] );
					}
				}
			}
		}
		
		// Scores and parents are cleared on every visited piece so the next search starts fresh.
		// This must stay after ReConstructPath, which reads m_Parent.
		for( int i = 0; i < m_lstOpenSet.Count; i++ )
		{
			m_lstOpenSet[ i ].m_AStarValue.Clear();
		}
		
		for( int i = 0; i < m_lstCloseSet.Count; i++ )
		{
			m_lstCloseSet[ i ].m_AStarValue.Clear();
		}
		
		return ( bResult );
	}

	/// <summary>
	/// Manhattan distance in cells. Example: (1,2) to (4,6) gives 3 + 4 = 7, while any real path
	/// costs at least 70 in FindPath's units.
	/// </summary>
	public int HeuristicCostEstimate( CGridPiece gridStart, CGridPiece gridGoal )
	{
		return ( Mathf.Abs( gridStart.m_iCol - gridGoal.m_iCol ) + Mathf.Abs( gridStart.m_iRow - gridGoal.m_iRow ) );
	}

	/// <summary>
	/// Runs its checks in order. A level already complete stops at once. Reaching the mission
	/// target completes the level. Fewer treasure sets left than missions still needed sets
	/// LevelCompleted and shows the lost-item panel. Otherwise, in bottom scroll mode, the mission
	/// guide is updated. Example: target 5, count 2 and two sets left gives 3 &gt; 2, so the panel
	/// shows.
	/// </summary>
	private System.Collections.IEnumerator CoCheck_TreasureSet_MissionComplete_Before()
	{
		if( true == CGameManager.THIS.LevelCompleted )
		{
			yield break;
		}

		if( CGameManager.THIS.MissionTargetCount <= CGameManager.THIS.MissionCount )
		{
			CGameManager.THIS.LevelCompleted = true;
			CGameManager.THIS.ReqLevelComplete();
			yield break;
		}

		int iLeftMissionCount = CGameManager.THIS.MissionTargetCount - CGameManager.THIS.MissionCount;
		int iCountTotal = LeftTreasureSetCount_21 + LeftTreasureSetCount_22 + LeftTreasureSetCount_23 + LeftTreasureSetCount_24 +
							LeftTreasureSetCount_41 + LeftTreasureSetCount_42 + LeftTreasureSetCount_43 + LeftTreasureSetCount_44;

		if( iLeftMissionCount > iCountTotal )
		{
			CGameManager.THIS.LevelCompleted = true;
			CGameManager.THIS.ILostItemPanel.Refresh();
			CGameManager.THIS.ReqShowPanel( CGameManager.THIS.ILostItemPanel.gameObject, true );
			yield break;
		}

		if( eScrollMode.eBottom == m_eScrollMode )
		{
			ReqShowMissionGuide();
		}
	}

	/// <summary>
	/// Keeps the guide on its current target while that target stays above ScreenRow_Top. Once the
	/// target is null or at or below that row, the guide picks the lowest-row treasure set above
	/// ScreenRow_Top; with none found, the guide is hidden.
	/// </summary>
	void ReqShowMissionGuide()
	{
		if( true == m_bMissionGuide )
		{
			if( null == m_MissionTarget || ScreenRow_Top >= m_MissionTarget.m_iRow )
			{
				m_bMissionGuide = false;
				m_MissionTarget = null;
			}
		}

		if( false == m_bMissionGuide )
		{
			for( int i = 0; i < m_lstTreasureSet.Count; i++ )
			{
				CBlockPiece bp = m_lstTreasureSet[ i ];

				if( null != bp )
				{
					if( ScreenRow_Top < bp.m_iRow )
					{
						if( null == m_MissionTarget )
						{
							m_bMissionGuide = true;
							m_MissionTarget = bp;
						}
						else
						{
							if( m_MissionTarget.m_iRow > bp.m_iRow )
							{
								m_MissionTarget = bp;
							}
						}
					}
				}
			}
		}

		// Only the guide's local x follows the target; y and z keep their current values.
		if( true == m_bMissionGuide )
		{
			m_MissionGuide.gameObject.SetActive( true );
			Vector3 vPos = m_MissionGuide.gameObject.transform.localPosition;
			vPos.x = m_MissionTarget.m_posBlockPiece.x;
			m_MissionGuide.gameObject.transform.localPosition = vPos;
		}
		else
		{
			m_MissionGuide.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Bails out while the level is done, a group is being destroyed, or tools or item gets are
	/// running. No moves left shows the no-move panel; suggested pieces end the check. A true
	/// result from CheckNoMoreMatch ends the check in both branches; with depth left, a false
	/// result removes the top blocks instead.
	/// </summary>
	private System.Collections.IEnumerator CoCheck_TreasureSet_MissionComplete_After()
	{
		if( true == CGameManager.THIS.LevelCompleted )
		{
			yield break;
		}

		if( true == m_bIsOnConnectedBlockDestroyed )
		{
			yield break;
		}

		if( 0 < m_iIsOnToolMode || 0 < m_iOnGetItems )
		{
			yield break;
		}

		if( 0 >= CGameManager.THIS.LeftMoves )
		{
			CGameManager.THIS.LevelCompleted = true;
			CGameManager.THIS.ReqShowPanel( CGameManager.THIS.INoMovePanel.gameObject, true );
			yield break;
		}

		if( 0 < m_lstSuggestedPieces.Count )
		{
			yield break;
		}

		if( 0 < LeftDepth )
		{
			if( true == CheckNoMoreMatch() )
			{
				yield break;
			}

			ReqRemoveTopBlocks();
			yield break;
		}

		if( true == CheckNoMoreMatch() )
		{
			yield break;
		}

		// The busy flags are checked again after the half-second wait, since a tool, item get or
		// level end may have started meanwhile.
		yield return new WaitForSeconds( 0.5f );

		if( true == CGameManager.THIS.LevelCompleted || 0 < m_iIsOnToolMode || 0 < m_iOnGetItems )
		{
			yield break;
		}

		ShowNoMoreMatch( false );
	}
}
