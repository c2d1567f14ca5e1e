/*
 * Holds level, name, score, picture and description widgets, plus a show flag that OnOk clears.
 */
using UnityEngine;

public class CFirstRankPanel : MonoBehaviour
{
    public UILabel m_LevelNo;

    public UILabel m_1Name;
    public UILabel m_1Score;
    public UI2DSprite m_1Pic;

    public UILabel m_Desc;

    public bool m_bOnShow;

    public void OnOk()
    {
        m_bOnShow = false;
    }
}
