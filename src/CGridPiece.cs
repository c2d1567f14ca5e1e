using UnityEngine;

public class CGridPiece
{
    /// <summary>
    /// Per-cell A* bookkeeping; Clear resets it so scores from an earlier search do not leak into
    /// the next.
    /// </summary>
    public class CAStarValue
    {
        public int m_iGScore;
        public int m_iFScore;
        public CGridPiece m_Parent;

        //================================================
        public CAStarValue()
        {

        }

        public void Clear()
        {
            m_iGScore = 0;
            m_iFScore = 0;
            m_Parent = null;
        }
    }

    public tk2dSprite m_spGrid;

    public CBlockPiece m_CBlockPiece;

    public int m_iGridId;
    public int m_iGridType;
    public int m_iSpriteId;
    public int m_iCol;
    public int m_iRow;

    public bool m_bIsVoid;
    public bool m_bIsClosed;
    public bool m_bIsEmpty;             // 그리드 위에 카드가 있는지 체크
    public bool m_bIsOnMoveBlock;       // 위에 움직이는 카드가 있는지 체크

    public CAStarValue m_AStarValue;

    //============================================================================
    public CGridPiece(int iCol, int iRow)
    {
        m_iCol = iCol;
        m_iRow = iRow;
        m_bIsVoid = false;
        m_bIsClosed = false;
        m_bIsEmpty = true;
        m_bIsOnMoveBlock = false;

        m_AStarValue = new CAStarValue();
    }

    //============================================================================
    public bool IsClosed()
    {
        if(true == m_bIsClosed ||
            true == m_bIsVoid)
        {
            return true;
        }

        // An empty cell stays open unless its own flags close it.
        if(null != m_CBlockPiece)
        {
            if(false == m_CBlockPiece.IsMoveable || 0 < m_CBlockPiece.m_iFrozenLevel)
            {
                return true;
            }
        }

        return false;
    }

    //============================================================================
    public void CreateGridPiece()
    {
        // Grid id keys into level data; a cell whose entry is null keeps grid type 0 and so becomes
        // closed.
        m_iGridId = CBoardManager.THIS.GetGridId(m_iCol, m_iRow);

        // void 타일 체크
        CGridInfo gridInfo = CLevelManager.Instance.m_mapGridInfo[m_iGridId];
        // This null check covers only a stored null entry; a missing key throws, as the map is a
        // Dictionary.
        if (null != gridInfo)
        {
            m_iGridType = CLevelManager.Instance.m_mapGridInfo[m_iGridId].gridType;
            m_iSpriteId = CLevelManager.Instance.m_mapGridInfo[m_iGridId].sprId;
        }

        switch (m_iGridType)
        {
            // Void cells return before a sprite is made, so m_spGrid stays null for them.
            case -1:
                {
                    //void타일
                    m_bIsVoid = true;
                    return;
                }
            // Closed cells still get a grid sprite; only their pathing flag differs.
            case 0:
                {
                    // 못가는 길
                    m_bIsClosed = true;
                    break;
                }
            default:
                {
                    // 갈수 있는 길
                }
                break;
        }

        // 아무것도 없는 Grid
        GameObject objGrid = GameObject.Instantiate(CBoardManager.THIS.m_GridSprite);
        m_spGrid = objGrid.GetComponent<tk2dSprite>();
        m_spGrid.transform.parent = CBoardManager.THIS.m_LevelBoard.transform;
        m_spGrid.transform.localPosition = CBoardManager.THIS.GetGridPos(m_iCol, m_iRow);
    }
}
