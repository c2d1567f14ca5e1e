/*
 * Dialog for a diamond shortfall. Cancel hides it, while Market hides it and opens the diamond
 * market panel in its place.
 */
using UnityEngine;

public class CNotEnoughDiamondPanel_Level : MonoBehaviour
{
	CGameManager	m_gm;
	
	void 	Awake()
	{
		m_gm	=	GameObject.Find("GameManager").GetComponent<CGameManager>();
	}
	
	public void OnCancel()
	{
		m_gm.ReqShowPanel(gameObject, false, false);
	}
	
	public void OnMarket()
	{
		m_gm.ReqShowPanel(gameObject, false, true);
		m_gm.ReqShowPanel(m_gm.IDiamondMarketPanel.gameObject, true, false);
	}
}
