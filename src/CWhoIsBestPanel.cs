/*
 * Panel with labels and pictures for three ranked entries and a level number. Refresh accepts a
 * level number but leaves the widgets unchanged, and OnOk asks the game manager to hide the panel.
 */
using UnityEngine;
using Constants;

public class CWhoIsBestPanel : MonoBehaviour
{
	public UILabel m_LevelNo;
	public UILabel m_1Name;
	public UILabel m_1Score;
	public UI2DSprite m_1Pic;
	public GameObject m_2Friend;
	public GameObject m_3Friend;
	public UILabel m_2Name;
	public UILabel m_2Score;
	public UI2DSprite m_2Pic;
	public UILabel m_3Name;
	public UILabel m_3Score;
	public UI2DSprite m_3Pic;
	public void Refresh(int iLevelNo)
	{
	}
	public void OnOk()
	{
		// Passing false asks CGameManager to hide this panel's GameObject.
		CGameManager.THIS.ReqShowPanel( this.gameObject, false);
	}
}
