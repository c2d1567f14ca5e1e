/*
 * Dialog for a gold shortfall. Cancel hides it, while Market hides it and opens the gold market
 * panel in its place.
 */
using UnityEngine;

public class CNotEnoughGoldPanel_Level : MonoBehaviour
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
		m_gm.ReqShowPanel(m_gm.IGoldMarketPanel.gameObject, true, false);
	}
}
