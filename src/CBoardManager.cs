using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//====================================
// CBoardManager Class
//====================================
public partial class CBoardManager : MonoBehaviour
{
    //===================================
    // Coroutine function
    //===================================
	IEnumerator CoDoBatWork()
	{
        IsOnBat = true;
		int		iCol;
        
		m_bpBatWorks.Clear();
		for ( iCol=0; iCol<m_iCols; iCol++ )
		{
			for ( int iRow=ScreenRow_Bottom; iRow<=ScreenRow_Top; iRow++ )
			{
				CBlockPiece bp = GetBlockPiece( iCol, iRow );
                if (bp != null && bp.BlockType == CBlockPiece.eBlockType.eStone && bp.IsMoveable && bp.IsBreakable && 0 >= bp.m_iFrozenLevel && bp.m_iPollutionLevel == 0)
                {
					m_bpBatWorks.Add( bp );
				}
			}
		}

        StartCoroutine(CoShowBatEffect());

        // Pick at most six blocks and need more than three candidates to go ahead; with three or
        // fewer the bat only plays its effect.
        int iMax = Mathf.Min(m_bpBatWorks.Count, 6);
        if (3 >= iMax)
        {
            // The flag is cleared before the wait, so the board is not held by the bat while its
            // effect plays out.
            IsOnBat = false;
            yield return new WaitForSeconds(2.7f);
            // The countdown is reset on both paths so the next bat comes after a full cycle.
            CGameManager.THIS.BatLeftCount = CGameManager.THIS.BatSetCount;
            yield break;
        }

        yield return new WaitForSeconds(2.2f);

        // Random.Range with ints excludes the upper bound, so the count runs from 3 to iMax-1.
        // With six or more candidates iMax is 6 and 3 to 5 blocks are polluted.
        int iTargetCount = UnityEngine.Random.Range(3, iMax);
        for (int i = 0; i < iTargetCount; i++)
        {
            // Each picked entry is removed below, so no block is drawn twice in one pass.
            int iIndex = UnityEngine.Random.Range(0, m_bpBatWorks.Count);
            CBlockPiece bp = m_bpBatWorks[iIndex];
            if (bp != null && bp.HasBlockItem == false)
            {
				bp.ReqPolluteBlock();
                yield return new WaitForSeconds(0.025f);
            }
            m_bpBatWorks.RemoveAt(iIndex);
        }
        // Pads the pass to about 0.6 seconds whatever the count. With 5 targets the staggered
        // waits take 0.125s and 0.475s is added.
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
        GameObject goEffect = (GameObject)GameObject.Instantiate(m_BatEffect);
        yield return new WaitForSeconds(2.7f);
    }







    //===================================
    // Quake Attributes
    //===================================
    private IEnumerator CoBeforeQuakeWorks()
    {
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
            m_bIsOnQuake = value;
            // Clearing the flag also hides the quake effect, so every exit path turns it off by
            // setting this.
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
        if (CGameManager.THIS.HasQuake == false || IsOnQuake == true)
        {
            yield break;
        }

        // The countdown drives the quake. At 1 a warning shake plays, and at 0 or below the quake
        // runs and the counter is clamped to 0.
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

        m_bpQuakeWorks.Clear();
        for ( iCol=0; iCol<m_iCols; iCol++ )
        {
            // The top and bottom screen rows are left out, so only inner rows can be dumped.
            for ( iRow=ScreenRow_Bottom + 1; iRow<ScreenRow_Top; iRow++ )
            {
                CBlockPiece bp = GetBlockPiece( iCol, iRow );
                if (bp != null && bp.IsBreakable == true && bp.HasBlockItem == false)
                {
                    m_bpQuakeWorks.Add( bp );
                }
            }
        }
        


        int iMax = Mathf.Min(m_bpQuakeWorks.Count, 8);
        // The quake needs at least five candidates. Otherwise it is cancelled and the countdown
        // restarts.
        if (4 >= iMax)
        {
            IsOnQuake = false;
            CGameManager.THIS.QuakeLeftCount = CGameManager.THIS.QuakeSetCount;
            yield break;
        }

        CGameManager.THIS.ShowQuakeEffect(true);
        // The camera position is saved and restored after the shake, so the tween's offset does
        // not persist.
        Vector3 pos = m_camMain.transform.position;
        LeanTween.moveX(m_camMain.gameObject, 0.015f, 0.12f).setEase(LeanTweenType.easeShake).setRepeat(3);
        yield return new WaitForSeconds(0.35f);
        m_camMain.transform.position = pos;

        // Upper bound excluded: with eight or more candidates, 4 to 7 blocks are dumped.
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
 
        // Blocks settle into the gaps before new blocks spawn above the top.
        yield return StartCoroutine(CoMoveDownBlocks());

        // Spawn two rows above the visible top, clamped to the last board row.
        int     iRowSpawn = (ScreenRow_Top + 2 < m_iRows - 1) ? ScreenRow_Top + 2 : m_iRows - 1;
        float   fWaitMax = 0;
        int     iCountTotal = iTargetCount * 2;
        int     ColPrev = -1;
        for (int i = 0; i < iTargetCount; i++ )
        {
            // Columns are drawn from 0 to 7. A repeat of the previous column is skipped without a
            // replacement.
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
                // A full or closed top cell earns one more try. iCountTotal caps all attempts at
                // twice the original count, so the loop ends.
                iTargetCount++;
                continue;
            }
            fWait = ReqSpawnBlock(iCol, iRowSpawn, 14);
            fWaitMax = Mathf.Max(fWaitMax, fWait);

            yield return new WaitForSeconds(0.075f);
        }
        if (0.0f < fWaitMax)
        {
            yield return new WaitForSeconds(fWaitMax + 0.1f);
        }

        // Scroll to the new top only after the spawned blocks have landed.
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







    
    IEnumerator CoAfterMoveObstableWorks()
    {
        int     iCol;
        int     iRow;
        float   fWait = 0.0f;
        float   fWaitMax = 0.0f;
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
            // Ring of 64 work lists. The index is pre-incremented and wraps to 0, so each pass
            // gets its own list.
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
            // Spiders only act when at least ten plain stones are free. Each requested spider asks
            // for 4 blocks, capped so that 5 candidates always stay clean. With 2 spiders and 10
            // candidates, 8 is capped to 5.
            if (10 <= iCount)
            {
                int iTargetCount = 4 * m_iReqSpiderWork;
                iTargetCount = Mathf.Min(iTargetCount, iCount - 5);

                Debug.LogFormat("CoSpiderWork : m_lstWorkBlocks[iIndex].Count={0}, iTargetCount={1}", iCount, iTargetCount);
                for (int i = 0; i < iTargetCount; i++)
                {
                    // Picks are not removed from the list, so the same block can be drawn more
                    // than once. The level checks below are evaluated again for each pick.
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
            // While gears have queued moves, wait at least 0.38s so the 0.3s slide tweens can
            // finish.
            fWaitMax = (0.38f > fWaitMax) ? 0.38f : fWaitMax;
        }

        ReqGearWork();
        yield return new WaitForSeconds(fWaitMax);
    }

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

        bpFrom.m_iMoveNext = 0;
        CGridPiece gpFrom = GetGridPiece(bpFrom.m_iCol, bpFrom.m_iRow);
        CGridPiece gpTo = GetGridPiece(iColTo, iRowTo);
        ReqMoveBlock(bpFrom, gpFrom, gpTo);
    }

    private CBlockPiece GetNextMoveBlock(CBlockPiece bpFrom, out bool bMoveOK)
    {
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

    private void ReqGearWork()
    {
        CBlockPiece bpHead;
        CBlockPiece bpNow;
        CGridPiece  gpFrom;
        CGridPiece  gpTo;

        m_bpsCheckGearWork_Complete.Clear();
        while (0 < m_bpsCheckGearWork.Count)
        {
            // Each queued block starts a chain that follows m_iMoveNext from cell to cell.
            // m_bpsCheckGearWork_Complete holds the chain in visiting order.
            bpHead = m_bpsCheckGearWork[0];
            m_bpsCheckGearWork.Remove(bpHead);

            if (bpHead == null)
            {
                m_bpsCheckGearWork_Complete.Clear();
                continue;
            }

            m_bpsCheckGearWork_Complete.Add(bpHead);

            bool bMoveOK = false;
            bpNow = bpHead;
            // Stops after 63 steps so a chain that never ends or closes cannot spin forever.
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
                    // The chain ends in an open empty cell. Moving from the tail back to the head
                    // empties each target before the block behind it moves in.
                    if (bMoveOK == true)
                    {
                        for (int i = m_bpsCheckGearWork_Complete.Count - 1; i >= 0; i--)
                        {
                            ReqMoveBlockToNext(m_bpsCheckGearWork_Complete[i]);
                        }
                    }
                    break;
                }


                // Blocks reached inside a chain are dropped from the queue so they are not started
                // again as a new head.
                m_bpsCheckGearWork.Remove(bpNow);
                // The chain has come back to its head, so every block moves one step around the
                // ring. The head's cell is freed first and the rest shift tail-first. The head
                // then drops into the cell of Complete[1], which that block has just left.
                if (bpNow == bpHead)
                {
                    if (1 >= m_bpsCheckGearWork_Complete.Count)
                    {
                        break;
                    }

                    gpFrom = GetGridPiece(bpHead.m_iCol, bpHead.m_iRow);
                    gpFrom.m_CBlockPiece = null;
                    gpFrom.m_bIsEmpty = true;
                    gpTo = GetGridPiece(m_bpsCheckGearWork_Complete[1].m_iCol, m_bpsCheckGearWork_Complete[1].m_iRow);

                    for (int i = m_bpsCheckGearWork_Complete.Count - 1; i > 0; i--)
                    {
                        ReqMoveBlockToNext(m_bpsCheckGearWork_Complete[i]);
                    }

                    // gpFrom is null here because the head's old cell is now held by the last
                    // block of the ring and must not be cleared.
                    ReqMoveBlock(bpHead, null, gpTo);

                    break;
                }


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
        // Cleared first, so only gear requests made during this pass are run.
        m_bpsCheckGearWork.Clear();

        float fWail = 0;
        float fWaitMax = 0;
        for (int iCol = 0; iCol < m_iCols; iCol++)
        {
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
            // While gears have queued moves, wait at least 0.75s before the next step.
            fWaitMax = (0.75f > fWaitMax) ? 0.75f : fWaitMax;
        }

        ReqGearWork();

        yield return new WaitForSeconds(fWaitMax);

    }

    IEnumerator CoObstacleIceMakerWork(CBlockPiece bpTarget, int iCol, int iRow, int iColTarget, int iRowTarget)
    {
        Vector3 pos = GetGridPos(iCol, iRow);
        Vector3 posTarget = GetGridPos(iColTarget, iRowTarget);

        pos = m_LevelBoard.transform.TransformPoint( pos );
        posTarget = m_LevelBoard.transform.TransformPoint( posTarget );

        Transform fxFreezeBlocks = PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxFreezeBlocks, pos, Quaternion.identity);
        LeanTween.move(fxFreezeBlocks.gameObject, posTarget, 0.35f);
        yield return new WaitForSeconds(0.35f);
        bpTarget.ReqFreezeBlock();
    }
    public float ReqObstacleIceMakerWork(int iCol, int iRow, int iColTarget, int iRowTarget)
    {
        float fWait = 0.0f;
        CBlockPiece bp = GetBlockPiece(iColTarget, iRowTarget);
        if ( bp != null )
        {
            // A negative frozen level counts up toward zero, one step per call. Only a block at
            // exactly zero is frozen, and only that path makes the caller wait.
            if( 0 > bp.m_iFrozenLevel )
            {
                bp.m_iFrozenLevel ++;
            }
            else if( bp.m_iFrozenLevel == 0 )
            {
                StartCoroutine(CoObstacleIceMakerWork(bp, iCol, iRow, iColTarget, iRowTarget));
                // 0.36s is slightly longer than the 0.35s flight, so the freeze has been applied
                // when the caller resumes.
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
        CBlockPiece bpSpider = GetBlockPiece(iCol, iRow);


        if (null == bpSpider || null == bpSpider.m_CBlockBase || true == bpSpider.m_bOnDestroying)
        {
            return;
        }

        if (false == bpSpider.IsSpiderActivated)
        {
            return;
        }

        // BlockNo serves as the spider's countdown. Reaching zero counts one request for the next
        // obstacle pass and restarts the countdown from m_iBlockNo_Start.
        bpSpider.BlockNo--;
        if (0 < bpSpider.BlockNo)
        {
            return;
        }

        ++m_iReqSpiderWork;
        StartCoroutine(CoSpiderWork(bpSpider));
    }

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

        Transform fxSpiderActivated = PathologicalGames.PoolManager.Pools["Effect"].Spawn( m_fxSpiderActivated, bpSpider.m_CBlockBase.transform.position, Quaternion.identity );
        LeanTween.scale( bpSpider.m_CBlockBase.gameObject, new Vector3(1f, 1f, 1f), 0.45f ).setEase(LeanTweenType.punch).setOnComplete(SetScale1, bpSpider.m_CBlockBase.transform );
    }

    IEnumerator CoSpiderWork(CBlockPiece bpSpider)
    {
        yield return StartCoroutine(CoShowSpiderEffect(bpSpider));

        bpSpider.BlockNo = bpSpider.m_iBlockNo_Start;
    }
    //////////////////////////////////////////////////




    public void CheckObstacleGearWork(int iCol, int iRow)
    {
        // The eight neighbours are listed clockwise from the top-left. Top-row blocks move right
        // (1), the right column moves down (2), the bottom row moves left (3) and the left column
        // moves up (4). Each block moves only if its own cell and the next cell on the ring are
        // open.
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

        if (m_bpObstacleWork[0] != null && m_gpObstacleWork[0] != null && m_gpObstacleWork[0].m_bIsClosed == false && m_gpObstacleWork[1] != null && m_gpObstacleWork[1].m_bIsClosed == false)
        {
            m_bpObstacleWork[0].m_iMoveNext = 1;
            // A block can border two gears. The last direction written wins, but the block is
            // queued only once.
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

            // Gear steps are single orthogonal moves, so a block that keeps its column is animated
            // along Y only.
            if (bpFrom.m_iCol == gpTo.m_iCol)
            {
                bMoveX = false;
            }

            // Grid and block state are updated at once, before the tween. Later logic in the same
            // frame already sees the new layout.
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
        LeanTween.moveLocalX(bp.m_CBlockBase.gameObject, 0.01f, 0.15f).setEase(LeanTweenType.easeShake).setOnComplete(OnBlockPieceUpdatePos, bp);
    }

    void OnMoveBlockCompleteY(object obj)
    {
        CBlockPiece bp = (CBlockPiece)obj;
        if (null == bp)
        {
            return;
        }
        LeanTween.moveLocalY(bp.m_CBlockBase.gameObject, 0.01f, 0.15f).setEase(LeanTweenType.easeShake).setOnComplete(OnBlockPieceUpdatePos, bp);
    }

    /// <summary>
    /// 시간 끝나면 맨 위줄 블럭들을 모두 땡겨 아래로 보내자
    /// </summary>
    bool ReqRemoveTopBlocks()
    {
        // Top-row removal is skipped when no depth is left or suggested pieces are pending.
        if (0 == LeftDepth || 0 < m_lstSuggestedPieces.Count)
        {
            return false;
        }

        int     iRow = ScreenRow_Top;
        bool    bNeedDown = false;

        for (int iColTemp = 0; iColTemp < m_iCols; iColTemp++)
        {
            CGridPiece gp = GetGridPiece(iColTemp, iRow);
            if (gp != null && gp.m_CBlockPiece != null && false == gp.m_bIsClosed)
            {
                // Only open cells that hold a block are dumped. Gravity runs only if something was
                // removed.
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
        // Praise needs a chain of ten or more. The count is cleared once shown, so it plays once
        // per chain.
        if (10 > m_iLastDestroyedConnectedBlockCount)
        {
            yield break;
        }
        int iGoodJobCount = m_iLastDestroyedConnectedBlockCount;
        m_iLastDestroyedConnectedBlockCount = 0;

        // Cycles through ten message slots. The index is pre-incremented, so the slot after the
        // last used one is taken.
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
        m_GoodJobMessage[m_iGoodJobMessageIndex].transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(1.1f);
    }

    public bool CheckEmptyLowerBlock(int iCol, int iRow)
    {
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
        // Row 0 has nothing below it, so it never moves down.
        if (0 < iRow && m_iRows > iRow)
        {
            if (m_GridPieces[iCol, iRow].m_bIsEmpty == true || m_GridPieces[iCol, iRow].m_bIsClosed == true)
            {
                return false;
            }

            CBlockPiece bcHO = m_GridPieces[iCol, iRow].m_CBlockPiece;
            if (null == bcHO)
            {
                return false;
            }
            int iRowLower = iRow - 1;
            // A block falls only into an open and empty cell.
            if (false == m_GridPieces[iCol, iRowLower].m_bIsClosed && true == m_GridPieces[iCol, iRowLower].m_bIsEmpty)
            {
                return true;
            }
        }

        return false;
    }
}
