/*
 * Holds a level label, two sets of name, score and picture widgets, and a show flag that OnOk
 * clears.
 */
using UnityEngine;

public class CBestRankPanel : MonoBehaviour
{
    public UILabel m_LevelNo;

    public UILabel m_1Name;
    public UILabel m_1Score;
    public UI2DSprite m_1Pic;

    public UILabel m_2Name;
    public UILabel m_2Score;
    public UI2DSprite m_2Pic;

    public bool m_bOnShow;

    public void OnOk()
    {
        m_bOnShow = false;
    }
}
