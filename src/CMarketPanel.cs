/*
 * Market hub whose buttons ask the lobby manager to show a sub-market (diamond, gold, treasure
 * box, costume, heart purchase) or hide this panel; the special button does nothing.
 */
using UnityEngine;

public class CMarketPanel : MonoBehaviour {
	
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IMarketPanel.gameObject, false, false);
	}
	
	public void OnSpecialClick()
	{
	}
	
	public void OnDiamondClick()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IDiamondMarketPanel.gameObject, true, false);
	}
	
	public void OnGoldClick()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IGoldMarketPanel.gameObject, true, false);
	}
	
	public void OnTreasureBoxClick()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ITreasureBoxMarketPanel.gameObject, true, false);
	}
	
	public void OnCostumeClick()
	{
		// Only the costume market is refreshed before it is shown.
		CLobbyManager.THIS.ICostumeMarketPanel.Refresh();
		
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ICostumeMarketPanel.gameObject, true, false);
	}

	public void OnHeartChargingClick()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IBuyHeartPanel.gameObject, true, false);
	}

}
