/*
 * Shows a localized bonus-time message and, on each enable, sizes its widget to the screen's width
 * at a 1024 height. Setting MoveCount formats the move count into the message, so OnEnable must
 * have found the label first.
 */
using UnityEngine;

public class CBonusTimePanel : MonoBehaviour
{
    private CGameManager m_gm;
    
    private UILabel m_lbMessage;
    private UI2DSprite m_spBonusScore;

    private int iMoveCount;

    public int MoveCount
    {
        get
        {
            return iMoveCount;
        }
        set
        {
            iMoveCount = value;

            m_lbMessage.text = string.Format(Localization.Get("BonusTimeMoves"), iMoveCount.ToString());
        }
    }
    
    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
    }

    void OnEnable()
    {
        m_lbMessage = this.transform.FindChild("MessageLabel").GetComponent<UILabel>();
        m_lbMessage.text = Localization.Get("BonusTimeMessage");
        
        UpdateControlPositions();
    }

    private void UpdateControlPositions()
    {
        UIWidget widget = GetComponent<UIWidget>();

        // For example, a 1920x1080 screen gives 1920*1024/1080 ≈ 1820.4, which rounds to 1820, so
        // the width becomes 1822.
        float screenRatio = NGUITools.screenSize.x * (1024f / NGUITools.screenSize.y);
        int iRatio = Mathf.RoundToInt(screenRatio);

        widget.width = iRatio + 2;
    }
}
