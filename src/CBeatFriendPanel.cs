/*
 * Holds two sets of picture, name, score and rank widgets, and a show flag that OnOk clears to
 * false.
 */
using UnityEngine;

public class CBeatFriendPanel : MonoBehaviour
{
    public UI2DSprite m_1Pic;
    public UILabel m_1Name;
    public UILabel m_1Score;
    public UILabel m_1Rank;
    
    public UI2DSprite m_2Pic;
    public UILabel m_2Name;
    public UILabel m_2Score;
    public UILabel m_2Rank;

    public bool m_bOnShow;

    public void OnOk()
    {
        m_bOnShow = false;
    }
}
