/*
 * Runs the board's end-of-turn rules and its drag-to-move handling. The mission checks come in
 * pairs per mission kind (percent cleared, score, treasure): a "Before" check that can finish or
 * fail the level outright, and an "After" check that looks for a remaining move once nothing is
 * busy, and otherwise ends the level with a no-move or no-more-match panel. The checks share
 * CGameManager.THIS.LevelCompleted as a latch, so whichever sets it first stops the rest. Dragging
 * goes through CoReqMoveBlock, which walks the path FindPath writes into m_lstFindPath and moves
 * or swaps pieces hop by hop. Preview scrolling and throttled sound effects share the same busy
 * flags and Time.realtimeSinceStartup stamps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CBoardManager : MonoBehaviour
{
    /// <summary>
    /// Returns the first piece of the given type in the visible rows, scanning column by column and
    /// bottom to top within each column. Pieces already in m_lstCheckPieces are skipped, so a
    /// partner that has been tried once is not offered again. Returns null when there is no such
    /// piece.
    /// </summary>
    private CBlockPiece FindBlockPiece_Type(CBlockPiece.eBlockType type) {
        // Top row of the scan is one row above ScreenRow_Top, capped at the last grid row; for
        // example, with 12 rows and ScreenRow_Top 11 the value 12 is clamped to 11.
        int iScreenTop = ScreenRow_Top + 1;
        iScreenTop = iScreenTop <= m_iRows - 1 ? iScreenTop : m_iRows - 1;
        for (int c = 0; c < m_iCols; c++) {
            for (int r = ScreenRow_Bottom; r <= iScreenTop; r++) {
                CBlockPiece bp = m_GridPieces[c, r].m_CBlockPiece;
                if (bp == null || null == bp.m_CBlockBase) {
                    continue;
                }
                if (m_lstCheckPieces.Contains(bp)) {
                    continue;
                }
                if (type == bp.BlockType) {
                    return bp;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reports whether any treasure-set piece can still reach its partner: 2_1 pairs with 2_2, and
    /// 2_3 pairs with 2_4. m_lstCheckPieces is cleared first and acts as the visited set for this
    /// pass, so each pair gets at most one FindPath call and the method returns true on the first
    /// connected pair.
    /// </summary>
    private bool CheckConnectable() {
        int iScreenTop = ScreenRow_Top + 1;
        iScreenTop = iScreenTop <= m_iRows - 1 ? iScreenTop : m_iRows - 1;

        m_lstCheckPieces.Clear();
        for (int c = 0; c < m_iCols; c++) {
            for (int r = ScreenRow_Bottom; r <= iScreenTop; r++) {
                CBlockPiece bpStart = m_GridPieces[c, r].m_CBlockPiece;
                if (bpStart == null || null == bpStart.m_CBlockBase) {
                    continue;
                }
                if (m_lstCheckPieces.Contains(bpStart)) {
                    continue;
                }
                // The start is marked before its partner is searched, so FindBlockPiece_Type
                // cannot return the start piece itself.
                m_lstCheckPieces.Add(bpStart);

                CBlockPiece bpEnd = null;
                switch (bpStart.BlockType) {
                    case CBlockPiece.eBlockType.eTreasureSet2_1:
                        bpEnd = FindBlockPiece_Type(CBlockPiece.eBlockType.eTreasureSet2_2);
                        break;
                    case CBlockPiece.eBlockType.eTreasureSet2_2:
                        bpEnd = FindBlockPiece_Type(CBlockPiece.eBlockType.eTreasureSet2_1);
                        break;
                    case CBlockPiece.eBlockType.eTreasureSet2_3:
                        bpEnd = FindBlockPiece_Type(CBlockPiece.eBlockType.eTreasureSet2_4);
                        break;
                    case CBlockPiece.eBlockType.eTreasureSet2_4:
                        bpEnd = FindBlockPiece_Type(CBlockPiece.eBlockType.eTreasureSet2_3);
                        break;
                    case CBlockPiece.eBlockType.eStone:
                        switch (bpStart.m_iBlockColor) {
                           case 1:
                                break;
                            case 2:
                                break;
                            case 3:
                                break;
                            case 4:
                                break;
                            case 5:
                                break;
                        }
                        break;
                }
                // The partner is skipped if it was already visited; for example, when 2_2 was
                // checked earlier as the end of a 2_1 start, it is not tried again as a start.
                if (null != bpStart && null != bpEnd && !m_lstCheckPieces.Contains(bpEnd)) {
                    CGridPiece gpFrom = GetGridPiece(bpStart.m_iCol, bpStart.m_iRow);
                    CGridPiece gpTo = GetGridPiece(bpEnd.m_iCol, bpEnd.m_iRow);
                    if (FindPath(ref m_lstFindPath, gpFrom, gpTo)) {
                        return true;
                    }
                    // A partner that cannot be reached is marked too, so the same pair is not
                    // tested again from the other side.
                    m_lstCheckPieces.Add(bpEnd);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Latches LevelCompleted at once so that other checks stop, then lets the coroutine show the
    /// message and the panel later.
    /// </summary>
    private void ShowNoMoreMatch(bool bCanRetry = false) {
        CGameManager.THIS.LevelCompleted = true;
        StartCoroutine(CoShowNoMoreMatch(bCanRetry));
    }

    private IEnumerator CoShowNoMoreMatch(bool bCanRetry) {
        // The message shows for 4.3 s and the wait is 4.4 s, so the panel opens just after the
        // message has gone.
        CGameManager.THIS.IShortMessagePanel.ShowMessage(Localization.Get("NoMoreMatchMessage"), 4.3f);
        yield return new WaitForSeconds(4.4f);

        CGameManager.THIS.INoMoreMatchPanel.CanRetry = bCanRetry;
        CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INoMoreMatchPanel.gameObject, true, false);
    }

    /// <summary>
    /// Percent mission: if any blocks have been dumped (m_iBlockCount_Dump above zero) the level
    /// fails with the lost-item panel. Otherwise the share of starting blocks already cleared
    /// decides completion.
    /// </summary>
    private IEnumerator CoCheck_Percent_MissionComplete_Before() {
        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if(0<m_iBlockCount_Dump) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ILostItemPanel.Refresh();
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.ILostItemPanel.gameObject, true, false);
            yield break;
        }
        // Truncated integer percentage of the blocks removed; for example, 80 at start and 20 now
        // gives 60/80 = 0.75, stored as 75.
        int iPercent = (int)(((float)(m_iBlockCount_Startup - m_iBlockCount_Now) / m_iBlockCount_Startup) * 100.0f);
        CGameManager.THIS.MissionCount = iPercent;
        if (CGameManager.THIS.MissionTargetCount <= iPercent) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ReqLevelComplete();
            yield break;
        }
    }

    /// <summary>
    /// Runs only when no connected-block destruction, tool mode or item pickup is in progress,
    /// since any of these can still change the board. Out of moves shows the no-move panel;
    /// otherwise the level ends only if no suggestion exists, no hidden rows are left to reveal and
    /// no same-colour pair can connect.
    /// </summary>
    private IEnumerator CoCheck_Percent_MissionComplete_After() {
        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if(m_bIsOnConnectedBlockDestroyed
            || 0<m_iIsOnToolMode
            || 0<m_iOnGetItems)
        {
            yield break;
        }

        if (0 >= CGameManager.THIS.LeftMoves) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INoMovePanel.gameObject, true, false);
            yield break;
        }

        // A pending suggestion means a match is known to exist, so no scan is needed.
        if (0 < m_lstSuggestedPieces.Count) {
            yield break;
        }
 
        // While rows remain below (LeftDepth above zero) and no match is found, the top rows are
        // removed to bring in new blocks instead of ending the level.
        if (0 < LeftDepth) {
            if (CheckNoMoreMatch()) {
                yield break;
            }
            ReqRemoveTopBlocks();
            yield break;
        }
        // CheckNoMoreMatch returns true when a connectable pair exists, so true here means play
        // goes on.
        if (CheckNoMoreMatch()) {
            yield break;
        }

        // After the half-second wait, the latch and the busy counters are checked again, because
        // another check or a tool may have started during it.
        yield return new WaitForSeconds(0.5f);

        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (0 < m_iIsOnToolMode
            || 0 < m_iOnGetItems) {
            yield break;
        }

        ShowNoMoreMatch();
    }

    /// <summary>
    /// Score mission: once ScorePointLevel reaches the target, the level is latched, a message is
    /// shown for 2.2 s, and completion is requested after the same delay.
    /// </summary>
    private IEnumerator CoCheck_Score_MissionComplete_Before() {
        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (CGameManager.THIS.MissionTargetCount <= CGameManager.THIS.ScorePointLevel) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.IShortMessagePanel.ShowMessage(Localization.Get("GetScoreMessage"), 2.2f);
            yield return new WaitForSeconds(2.2f);
            CGameManager.THIS.ReqLevelComplete();
            yield break;
        }
    }
    /// <summary>
    /// Same sequence as the percent "After" check: busy guard, out-of-moves panel, suggestion
    /// shortcut, revealing rows while depth remains, and finally the no-more-match panel.
    /// </summary>
    private IEnumerator CoCheck_Score_MissionComplete_After() {
        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (m_bIsOnConnectedBlockDestroyed
            || 0 < m_iIsOnToolMode
            || 0 < m_iOnGetItems) {
            yield break;
        }

        if (0 >= CGameManager.THIS.LeftMoves) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INoMovePanel.gameObject, true, false);
            yield break;
        }

        if (0 < m_lstSuggestedPieces.Count) {
            yield break;
        }
 
        if (0 < LeftDepth) {
            if (CheckNoMoreMatch()) {
                yield break;
            }

            ReqRemoveTopBlocks();
            yield break;
        }
        if (CheckNoMoreMatch()) {
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (0 < m_iIsOnToolMode
            || 0 < m_iOnGetItems) {
            yield break;
        }

        ShowNoMoreMatch();
    }

    /// <summary>
    /// Treasure mission: completes once MissionCount reaches the target, and fails early when the
    /// treasures left on the board can no longer make up the difference.
    /// </summary>
    private IEnumerator CoCheck_Treasure_MissionComplete_Before() {
        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (CGameManager.THIS.MissionTargetCount <= CGameManager.THIS.MissionCount) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ReqLevelComplete();
            yield break;
        }

        // For example, target 5 with 2 collected leaves 3; if LeftTreasureCount is 2 the mission
        // cannot be met, so the lost-item panel is shown.
        int iLeftMissionCount = CGameManager.THIS.MissionTargetCount - CGameManager.THIS.MissionCount;
        if (iLeftMissionCount > LeftTreasureCount) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ILostItemPanel.Refresh();
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.ILostItemPanel.gameObject, true, false);
            yield break;
        }
    }
    /// <summary>
    /// Despite its name, returns true as soon as two stone pieces of the same colour (1 to 5) can
    /// be joined by FindPath, which means a move still exists, and false otherwise. All counters
    /// are reset first. Because of the early return they hold only partial tallies when the result
    /// is true. Other block types and other colour values are ignored.
    /// </summary>
    private bool CheckNoMoreMatch() {
        m_iTool_Color1 = 0;
        m_iTool_Color2 = 0;
        m_iTool_Color3 = 0;
        m_iTool_Color4 = 0;
        m_iTool_Color5 = 0;

        m_iColor1 = 0;
        m_iColor2 = 0;
        m_iColor3 = 0;
        m_iColor4 = 0;
        m_iColor5 = 0;

        m_iTouchableColor1 = 0;
        m_iTouchableColor2 = 0;
        m_iTouchableColor3 = 0;
        m_iTouchableColor4 = 0;
        m_iTouchableColor5 = 0;

        m_iMatchableColor1 = 0;
        m_iMatchableColor2 = 0;
        m_iMatchableColor3 = 0;
        m_iMatchableColor4 = 0;
        m_iMatchableColor5 = 0;

        m_iConnectableColor1 = 0;
        m_iConnectableColor2 = 0;
        m_iConnectableColor3 = 0;
        m_iConnectableColor4 = 0;
        m_iConnectableColor5 = 0;

        int iScreenTop = ScreenRow_Top + 1;
        iScreenTop = iScreenTop <= m_iRows - 1 ? iScreenTop : m_iRows - 1;

        // m_lstMatchablePieces holds one list per colour, index colour minus one, so it must have
        // at least 5 entries.
        for (int i = 0; i < 5; i++) {
            m_lstMatchablePieces[i].Clear();
        }
        for (int c = 0; c < m_iCols; c++) {
            for (int r = ScreenRow_Bottom; r <= iScreenTop; r++) {
                CBlockPiece bp = m_GridPieces[c, r].m_CBlockPiece;
                if (bp == null || null == bp.m_CBlockBase) {
                    continue;
                }
                if (CBlockPiece.eBlockType.eStone != bp.BlockType) {
                    continue;
                }
                // The five cases are the same apart from their counters and list index. Every
                // stone counts toward m_iColorN, unfrozen ones toward m_iMatchableColorN, and only
                // unfrozen, unpolluted ones are added to the list and to m_iTouchableColorN.
                switch (bp.m_iBlockColor) {
                    case 1:
                        m_iColor1++;
                        if (0 >= bp.m_iFrozenLevel) {
                            m_iMatchableColor1++;
                            if (0 >= bp.m_iPollutionLevel) {
                                m_lstMatchablePieces[0].Add(bp);
                                m_iTouchableColor1++;
                                // The pairing test starts once two unfrozen pieces of this colour
                                // have been counted. The loop stops before the last list entry,
                                // which is bp itself, just added, so bp is tested against each
                                // earlier touchable piece of its colour.
                                if (2 <= m_iMatchableColor1) {
                                    for (int i = 0; i < m_lstMatchablePieces[0].Count - 1; i++) {
                                        if (CheckConnectable(bp, m_lstMatchablePieces[0][i])) {
                                            m_iConnectableColor1++;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        // Tool items on a piece are tallied per colour only when no connectable
                        // pair has been found yet.
                        switch (bp.m_eItemId) {
                            case eItemId.eToolDrillH:
                            case eItemId.eToolDrillV:
                            case eItemId.eToolDynamite:
                            case eItemId.eToolBomb:
                                m_iTool_Color1++;
                                break;
                        }
                        break;
                    case 2:
                        m_iColor2++;
                        if (0 >= bp.m_iFrozenLevel) {
                            m_iMatchableColor2++;
                            if (0 >= bp.m_iPollutionLevel) {
                                m_lstMatchablePieces[1].Add(bp);
                                m_iTouchableColor2++;
                                if (2 <= m_iMatchableColor2) {
                                    for (int i = 0; i < m_lstMatchablePieces[1].Count - 1; i++) {
                                        if (CheckConnectable(bp, m_lstMatchablePieces[1][i])) {
                                            m_iConnectableColor2++;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        switch (bp.m_eItemId) {
                            case eItemId.eToolDrillH:
                            case eItemId.eToolDrillV:
                            case eItemId.eToolDynamite:
                            case eItemId.eToolBomb:
                                m_iTool_Color2++;
                                break;
                        }
                        break;
                    case 3:
                        m_iColor3++;
                        if (0 >= bp.m_iFrozenLevel) {
                            m_iMatchableColor3++;
                            if (0 >= bp.m_iPollutionLevel) {
                                m_lstMatchablePieces[2].Add(bp);
                                m_iTouchableColor3++;
                                if (2 <= m_iMatchableColor3) {
                                    for (int i = 0; i < m_lstMatchablePieces[2].Count - 1; i++) {
                                        if (CheckConnectable(bp, m_lstMatchablePieces[2][i])) {
                                            m_iConnectableColor3++;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        switch (bp.m_eItemId) {
                            case eItemId.eToolDrillH:
                            case eItemId.eToolDrillV:
                            case eItemId.eToolDynamite:
                            case eItemId.eToolBomb:
                                m_iTool_Color3++;
                                break;
                        }
                        break;
                    case 4:
                        m_iColor4++;
                        if (0 >= bp.m_iFrozenLevel) {
                            m_iMatchableColor4++;
                            if (0 >= bp.m_iPollutionLevel) {
                                m_lstMatchablePieces[3].Add(bp);
                                m_iTouchableColor4++;
                                if (2 <= m_iMatchableColor4) {
                                    for (int i = 0; i < m_lstMatchablePieces[3].Count - 1; i++) {
                                        if (CheckConnectable(bp, m_lstMatchablePieces[3][i])) {
                                            m_iConnectableColor4++;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        switch (bp.m_eItemId) {
                            case eItemId.eToolDrillH:
                            case eItemId.eToolDrillV:
                            case eItemId.eToolDynamite:
                            case eItemId.eToolBomb:
                                m_iTool_Color4++;
                                break;
                        }
                        break;
                    case 5:
                        m_iColor5++;
                        if (0 >= bp.m_iFrozenLevel) {
                            m_iMatchableColor5++;
                            if (0 >= bp.m_iPollutionLevel) {
                                m_lstMatchablePieces[4].Add(bp);
                                m_iTouchableColor5++;
                                if (2 <= m_iMatchableColor5) {
                                    for (int i = 0; i < m_lstMatchablePieces[4].Count - 1; i++) {
                                        if (CheckConnectable(bp, m_lstMatchablePieces[4][i])) {
                                            m_iConnectableColor5++;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        switch (bp.m_eItemId) {
                            case eItemId.eToolDrillH:
                            case eItemId.eToolDrillV:
                            case eItemId.eToolDynamite:
                            case eItemId.eToolBomb:
                                m_iTool_Color5++;
                                break;
                        }
                        break;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Same sequence as the other "After" checks; the treasure rule itself is handled in the
    /// "Before" check.
    /// </summary>
    private IEnumerator CoCheck_Treasure_MissionComplete_After() {
        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (m_bIsOnConnectedBlockDestroyed
            || 0 < m_iIsOnToolMode
            || 0 < m_iOnGetItems) {
            yield break;
        }

        if (0 >= CGameManager.THIS.LeftMoves) {
            CGameManager.THIS.LevelCompleted = true;
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INoMovePanel.gameObject, true, false);
            yield break;
        }

        if (0 < m_lstSuggestedPieces.Count) {
            yield break;
        }
        
        if (0 < LeftDepth) {
            if (CheckNoMoreMatch()) {
                yield break;
            }
            ReqRemoveTopBlocks();
            yield break;
        }
        if(CheckNoMoreMatch()) {
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        if (CGameManager.THIS.LevelCompleted) {
            yield break;
        }

        if (0 < m_iIsOnToolMode
            || 0 < m_iOnGetItems) {
            yield break;
        }

        ShowNoMoreMatch();
    }

    /// <summary>
    /// These wrappers start the matching coroutine on this MonoBehaviour, so callers need not run
    /// coroutines themselves.
    /// </summary>
    private void Check_Percent_MissionComplete_Before() { StartCoroutine(CoCheck_Percent_MissionComplete_Before()); }
    private void Check_Percent_MissionComplete_After() { StartCoroutine(CoCheck_Percent_MissionComplete_After()); }
    private void Check_Score_MissionComplete_Before() { StartCoroutine(CoCheck_Score_MissionComplete_Before()); }
    private void Check_Score_MissionComplete_After() { StartCoroutine(CoCheck_Score_MissionComplete_After()); }
    private void Check_Treasure_MissionComplete_Before() { StartCoroutine(CoCheck_Treasure_MissionComplete_Before()); }
    private void Check_Treasure_MissionComplete_After() { StartCoroutine(CoCheck_Treasure_MissionComplete_After()); }
    private void Check_TreasureSet_MissionComplete_Before() { StartCoroutine(CoCheck_TreasureSet_MissionComplete_Before()); }
    private void Check_TreasureSet_MissionComplete_After() { StartCoroutine(CoCheck_TreasureSet_MissionComplete_After()); }
    /// <summary>
    /// True only when both pieces exist, sit in different cells, both cells exist and are open, and
    /// FindPath links them. On success the path is left in m_lstFindPath, which is shared with the
    /// drag code.
    /// </summary>
    public bool CheckConnectable(CBlockPiece bpStart, CBlockPiece bpEnd)
    {
        if(null==bpStart || null==bpEnd)
        { 
            return false;
        }

        int iColStart = bpStart.m_iCol;
        int iRowStart = bpStart.m_iRow;
        int iColEnd = bpEnd.m_iCol;
        int iRowEnd = bpEnd.m_iRow;

        if (iColStart == iColEnd && iRowStart == iRowEnd)
        {
            return false;
        }

        CGridPiece gpFrom = GetGridPiece(iColStart, iRowStart);
		if(gpFrom == null || gpFrom.IsClosed())
        {
			return false;
        }

        CGridPiece gpTo = GetGridPiece(iColEnd, iRowEnd);
		if(gpTo == null || gpTo.IsClosed())
        {
			return false;
        }

        if (!FindPath(ref m_lstFindPath, gpFrom, gpTo))
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// Gives the dragged block a 0.2 s x-scale tween with a shake ease. m_bOnFlinchDragBlock is
	/// held for the same 0.2 s, so repeat calls during the tween are dropped.
	/// </summary>
	public IEnumerator CoReqFlinchDragBlock()
	{
        if (m_bOnFlinchDragBlock) {
            yield break;
        }

        if (null == THIS.m_OnDraggingBlockBase) {
            yield break;
        }
        if(!THIS.m_OnDraggingBlockBase.gameObject.activeSelf) {
            yield break;
        }
        m_bOnFlinchDragBlock = true;
        LeanTween.scaleX(m_OnDraggingBlockBase.gameObject, 0.075f, 0.2f).setEase(LeanTweenType.easeShake);
        yield return new WaitForSeconds(0.2f);
        m_bOnFlinchDragBlock = false;
    }

	/// <summary>
	/// Moves the dragged block toward the cell under posNew along the path from FindPath.
	/// m_bOnReqMoveBlock lets only one move run at a time. Each exit, early or at the end, clears
	/// that flag and calls ReqGravityWork(false), so anything added here has to do the same.
	/// </summary>
	public IEnumerator CoReqMoveBlock(CBlockBase bsFrom, Vector3 posNew)
	{
        if (null == bsFrom || bsFrom.m_CBlockPiece == null)
        {
			yield break;
		}

        if(m_bOnReqMoveBlock) {
            yield break;
        }
        m_bOnReqMoveBlock = true;
        // Records when the move started in m_timeLastTime.
        m_timeLastTime = Time.realtimeSinceStartup;

        int iColFrom = bsFrom.m_CBlockPiece.m_iCol;
        int iRowFrom = bsFrom.m_CBlockPiece.m_iRow;

        CGridPiece gpFrom = GetGridPiece(iColFrom, iRowFrom);
		if(gpFrom == null || gpFrom.IsClosed())
        {
            m_bOnReqMoveBlock = false;
            ReqGravityWork(false);
            yield break;
        }

        CGridPiece gpTo = GetGridByPos(posNew);
		if(gpTo == null || gpTo.IsClosed())
        {
            // A target outside the grid or a closed cell tints the dragged block with
            // m_ColorNoMove and shows the can't-move sprite.
            m_OnDraggingBlockBase.color = m_ColorNoMove;
            m_spCantMove.gameObject.SetActive(true);
            m_bOnReqMoveBlock = false;
            ReqGravityWork(false);
            yield break;
        }

        int iColTo = gpTo.m_iCol;
        int iRowTo = gpTo.m_iRow;
        // Here the top limit is raised to at least row 8 instead of being capped. For example,
        // ScreenRow_Top 5 gives 6, which becomes 8, so rows 0 to 8 are allowed when
        // ScreenRow_Bottom is 0. In eBottom scroll mode the top row itself is excluded as well.
        int iScreenTop = ScreenRow_Top + 1;
        iScreenTop = iScreenTop > 8 ? iScreenTop : 8;
        if (ScreenRow_Bottom > iRowTo
            || iScreenTop < iRowTo
            || (eScrollMode.eBottom==m_eScrollMode && iScreenTop <= iRowTo))
        {
            m_OnDraggingBlockBase.color = m_ColorNoMove;
            m_bOnReqMoveBlock = false;
            ReqGravityWork(false);
            yield break;
        }

        if (iColFrom == iColTo && iRowFrom == iRowTo)
        {
            m_bOnReqMoveBlock = false;
            ReqGravityWork(false);
            yield break;
        }

        m_OnDraggingBlockBase.color = m_ColorNormal;
        m_spCantMove.gameObject.SetActive(false);

        // Targets more than 8 columns or rows away are rejected before any path search.
        int iColDiff = Mathf.Abs(iColFrom - iColTo);
        int iRowDiff = Mathf.Abs(iRowFrom - iRowTo);
        if (8 < iColDiff || 8 < iRowDiff)
        {
            m_bOnReqMoveBlock = false;
            ReqGravityWork(false);
            yield break;
        }

        if(!FindPath(ref m_lstFindPath, gpFrom, gpTo))
        {
            m_bOnReqMoveBlock = false;
            ReqGravityWork(false);
            yield break;
        }

        // Each hop is either a move into an empty cell or a swap with the piece already there. The
        // grid cells and the pieces' own m_iCol, m_iRow and m_posBlockPiece are updated together,
        // so the grid and the piece agree before the tween starts.
        for (int i = 0; i < m_lstFindPath.Count - 1; i++)
        {
            gpFrom = m_lstFindPath[i];
            gpTo = m_lstFindPath[i + 1];
            iColFrom = gpFrom.m_iCol;
            iRowFrom = gpFrom.m_iRow;
            iColTo = gpTo.m_iCol;
            iRowTo = gpTo.m_iRow;

            // The 0.15 s total is split across the hops; for example, a path of 4 cells has 3 hops
            // of 0.05 s each.
            float fMoveTime = 0.15f / (m_lstFindPath.Count - 1);
            if (gpTo.m_bIsEmpty)
            {
                CBlockPiece bpFrom = gpFrom.m_CBlockPiece;
                if (bpFrom == null || null == bpFrom.m_CBlockBase) {
                    continue;
                }

                gpTo.m_CBlockPiece = gpFrom.m_CBlockPiece;
                gpTo.m_bIsEmpty = false;

                gpFrom.m_CBlockPiece = null;
                gpFrom.m_bIsEmpty = true;

                bpFrom.m_iCol = iColTo;
                bpFrom.m_iRow = iRowTo;
                bpFrom.m_posBlockPiece = GetGridPos(iColTo, iRowTo);

                // Moving upward into the top visible row or higher scrolls the board down to that
                // row.
                if (iRowFrom < iRowTo && ScreenRow_Top <= iRowTo) {
                    StartCoroutine(CoScrollDown(iRowTo));
                }
                // Hops into empty cells do not yield, so the loop carries on in the same frame.
                LeanTween.moveLocal(bpFrom.m_CBlockBase.gameObject, bpFrom.m_posBlockPiece, fMoveTime)
                    .setEase(LeanTweenType.easeInQuad)
                    .setOnComplete(OnBlockPieceUpdatePos, bpFrom);

                // After a sideways move the source column has a gap, so every row above the old
                // cell up to the clamped top is checked and moved down where needed.
                if (iColTo != iColFrom)
                {
                    int iRowTop = ScreenRow_Top + 1;
                    iRowTop = iRowTop <= m_iRows - 1 ? iRowTop : m_iRows - 1;
                    for (int r = iRowFrom + 1; r <= iRowTop; r++)
                    {
                        if (NeedMoveDownBlock(iColFrom, r)) {
                            ReqMoveDownBlock(iColFrom, r);
                        }
                    }
                }
            }
            else
            {
                CBlockPiece bpFrom = gpFrom.m_CBlockPiece;
                CBlockPiece bpTo = gpTo.m_CBlockPiece;

                if (bpFrom == null || bpTo == null) {
                    continue;
                }
                if (null == bpFrom.m_CBlockBase || null == bpTo.m_CBlockBase) {
                    continue;
                }

                // Swap: the two pieces trade cells and coordinates, and each tweens to its new
                // grid position in 0.12 s.
                gpTo.m_CBlockPiece = gpFrom.m_CBlockPiece;
                gpTo.m_bIsEmpty = false;

                gpFrom.m_CBlockPiece = bpTo;
                gpFrom.m_bIsEmpty = false;

                bpFrom.m_iCol = iColTo;
                bpFrom.m_iRow = iRowTo;

                bpTo.m_iCol = iColFrom;
                bpTo.m_iRow = iRowFrom;

                bpFrom.m_posBlockPiece = GetGridPos(iColTo, iRowTo);
                bpTo.m_posBlockPiece = GetGridPos(iColFrom, iRowFrom);

                Vector3 posFrom1 = bpTo.m_posBlockPiece;
                Vector3 posFrom2 = bpTo.m_posBlockPiece;
                Vector3 posTo1 = bpFrom.m_posBlockPiece;
                Vector3 posTo2 = bpFrom.m_posBlockPiece;
                if (iColFrom <= iColTo) {
                    posFrom1.x += 0.0341795f;
                    posFrom2.x += 0.0341795f;
                    posTo1.x -= 0.0341795f;
                    posTo2.x -= 0.0341795f;
                } else {
                    posFrom1.x -= 0.0341795f;
                    posFrom2.x -= 0.0341795f;
                    posTo1.x += 0.0341795f;
                    posTo2.x += 0.0341795f;
                }
                if (iRowFrom <= iRowTo) {
                    posFrom1.y += 0.0341795f;
                    posFrom2.y += 0.0341795f;
                    posTo1.y -= 0.0341795f;
                    posTo2.y -= 0.0341795f;
                } else {
                    posFrom1.y -= 0.0341795f;
                    posFrom2.y -= 0.0341795f;
                    posTo1.y += 0.0341795f;
                    posTo2.y += 0.0341795f;
                }

                LeanTween.moveLocal(bpFrom.m_CBlockBase.gameObject, bpFrom.m_posBlockPiece, 0.12f)
                    .setEase(LeanTweenType.easeInQuad)
                    .setOnComplete(OnBlockPieceUpdatePos, bpFrom);

                LeanTween.moveLocal(bpTo.m_CBlockBase.gameObject, bpTo.m_posBlockPiece, 0.12f)
                    .setEase(LeanTweenType.easeInQuad)
                    .setOnComplete(OnBlockPieceUpdatePos, bpTo);

                PlaySound_GoldFinger();
                // A swap hop waits one frame before the next hop.
                yield return null;

                if (iColTo != iColFrom)
                {
                    int iRowTop = ScreenRow_Top + 1;
                    iRowTop = iRowTop <= m_iRows - 1 ? iRowTop : m_iRows - 1;
                    // Unlike the empty-cell case, this starts at iRowFrom itself, because after
                    // the swap that cell holds the other piece.
                    for (int r = iRowFrom; r <= iRowTop; r++)
                    {
                        if (NeedMoveDownBlock(iColFrom, r)) {
                            ReqMoveDownBlock(iColFrom, r);
                        }
                    }
                }
            }
        }

        m_bOnReqMoveBlock = false;

        ReqGravityWork(false);
    }

    /// <summary>
    /// Requests to enter preview are throttled to one per 1.5 s. The timestamp is stored before the
    /// busy checks, so a rejected request still starts a new 1.5 s window. Passing false clears
    /// SetPreviewMode, and CoPreviewMode reacts to that by scrolling back.
    /// </summary>
    public void ReqPreviewMode(bool bSet)
	{
        if(bSet)
        {
            float fTimeClick = Time.realtimeSinceStartup;
            if(1.5f > Mathf.Abs(fTimeClick - m_fLastPreviewTime)) {
                return;
            }
            m_fLastPreviewTime = fTimeClick;
            if (SetPreviewMode
                || m_bIsOnGravityWork
                || 0 < m_iIsOnToolMode
                || m_bOnReqMoveBlock
                || m_bIsOnConnectedBlockDestroyed)
            {
                return;
            }

            SetPreviewMode = true;
            // The preview target is five rows below the current top; CoPreviewMode raises it to at
            // least row 7.
            int iRow = ScreenRow_Top;
            iRow -= 5;
            StartCoroutine(CoPreviewMode(iRow));
        }
        else {
            SetPreviewMode = false;
        }
	}

    /// <summary>
    /// Queues an item action in m_ItemActions; nothing is run here.
    /// </summary>
    public void AppendItemAction(eItemId itemId, int itemRank, int iCol, int iRow, int iColor = 0)
	{
        m_ItemActions.Add(new sItemAction(itemId, itemRank, iCol, iRow, iColor));
    }

    /// <summary>
    /// Queues a piece in m_bpReqDestroyConnectedBlock; duplicates are not filtered.
    /// </summary>
    public void AddReqDestroyConnectedBlock(CBlockPiece bp) {
        m_bpReqDestroyConnectedBlock.Add(bp);
    }

    /// <summary>
    /// Scrolls the board down to the preview row, holds there while SetPreviewMode stays true (up
    /// to 300 × 0.1 s = 30 s), then scrolls back to ScreenRow_Top. IsOnPreviewMode blocks
    /// overlapping runs, and boards whose top row is 7 or lower are not previewed.
    /// </summary>
    private IEnumerator CoPreviewMode(int iPreviewRow) {
        if (IsOnPreviewMode || 7 >= ScreenRow_Top) {
            yield break;
        }

        IsOnPreviewMode = true;
        iPreviewRow = iPreviewRow > 7 ? iPreviewRow : 7;

        float fMoveTime = 0;
        if (ScreenRow_Top != iPreviewRow)
        {
            int iMoveRow = iPreviewRow;
            float fMoveCount = ScreenRow_Top - iMoveRow;
            if (1 > fMoveCount) {
                fMoveCount = 1;
            }
            ScrollRow = iPreviewRow;
            m_posLevelBoard = GetLevelBoardPos(iMoveRow);
            fMoveTime = c_fScrollDownTime;
            // Longer scrolls get a scaled time; for example, ScreenRow_Top 20 and preview row 15
            // give 5 rows, 5 × 45/50 = 4.5, so the time is 4.5 × c_fScrollDownTime. A 1-row move
            // uses c_fScrollDownTime unchanged.
            if (2 <= fMoveCount)
            {
                fMoveCount *= (50f - fMoveCount) / 50f;
                fMoveTime *= fMoveCount;
            }
            LeanTween.moveLocal(m_LevelBoard.gameObject, m_posLevelBoard, fMoveTime).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(fMoveTime);
        }

        for (int i = 0; i < 300 && SetPreviewMode; i++) {
            yield return new WaitForSeconds(0.1f);
        }
        SetPreviewMode = false;

        if(ScrollRow != ScreenRow_Top) {
            int iMoveRow = ScreenRow_Top;
            // This count is always 0 and is raised to 1, so the return scroll always takes
            // c_fScrollDownTime.
            float fMoveCount = ScreenRow_Top - iMoveRow;
            if (1 > fMoveCount) {
                fMoveCount = 1;
            }
            ScrollRow = ScreenRow_Top;
            m_posLevelBoard = GetLevelBoardPos(iMoveRow);
            fMoveTime = c_fScrollDownTime;
            if (2 <= fMoveCount) {
                fMoveCount *= (50f - fMoveCount) / 50f;
                fMoveTime *= fMoveCount;
            }
            LeanTween.moveLocal(m_LevelBoard.gameObject, m_posLevelBoard, fMoveTime).setEase(LeanTweenType.easeOutQuad);
        }

        // Waits for the return tween (or the last move time) before clearing IsOnPreviewMode.
        yield return new WaitForSeconds(fMoveTime);
        IsOnPreviewMode = false;
    }

    /// <summary>
    /// Plays the hit sound only if more than 0.3 s have passed since the previous call. The stamp
    /// is updated on every call, even a silent one, so calls less than 0.3 s apart keep the sound
    /// silent.
    /// </summary>
    public void PlaySound_BlockHit()
	{
        float fTimeCurr = Time.realtimeSinceStartup;
        if (0.3f < fTimeCurr - m_fTime_PlaySound_BlockHit) {
            m_asSoundEffect.PlayOneShot(m_acBlockHit_1);
        }
        m_fTime_PlaySound_BlockHit = Time.realtimeSinceStartup;
	}

    /// <summary>
    /// The four magic sounds share m_fTime_PlaySound_Magic, so any one of them also silences the
    /// others for 0.3 s.
    /// </summary>
    public void PlaySound_Magic9Block()
    {
        float fTimeCurr = Time.realtimeSinceStartup;
        if (0.3f < fTimeCurr - m_fTime_PlaySound_Magic) {
            m_asSoundEffect.PlayOneShot(m_acMagic_9BlockBroken);
        }
        m_fTime_PlaySound_Magic = Time.realtimeSinceStartup; 
    }

    public void PlaySound_MagicWater()
    {
        float fTimeCurr = Time.realtimeSinceStartup;
        if (0.3f < fTimeCurr - m_fTime_PlaySound_Magic) {
            m_asSoundEffect.PlayOneShot(m_acMagic_Water);
        }
        m_fTime_PlaySound_Magic = Time.realtimeSinceStartup;
    }

    public void PlaySound_MagicTonado()
    {
        float fTimeCurr = Time.realtimeSinceStartup;
        if (0.3f < fTimeCurr - m_fTime_PlaySound_Magic) {
            m_asSoundEffect.PlayOneShot(m_acMagic_Tonado);
        }
        m_fTime_PlaySound_Magic = Time.realtimeSinceStartup;
    }

    public void PlaySound_MagicLightning()
    {
        float fTimeCurr = Time.realtimeSinceStartup;
        if (0.3f < fTimeCurr - m_fTime_PlaySound_Magic) {
            m_asSoundEffect.PlayOneShot(m_acMagic_Lightning);
        }
        m_fTime_PlaySound_Magic = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Same 0.3 s throttle, with its own timestamp for ice-block hits.
    /// </summary>
    public void PlaySound_IceBlockHit()
	{
        float fTimeCurr = Time.realtimeSinceStartup;
        if (0.3f < fTimeCurr - m_fTime_PlaySound_IceBlock) {
            m_asSoundEffect.PlayOneShot(m_acIceBlockHit);
        }
        m_fTime_PlaySound_IceBlock = Time.realtimeSinceStartup;
	}
}
