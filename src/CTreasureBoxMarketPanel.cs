/*
 * Shows the prices of two treasure box types and runs their purchase. Both buttons start the same
 * coroutine with an id: 11 is paid in gold at TreasureBox_Price, and 12 in diamonds at
 * Old_TreasureBox_Price. The coroutine asks for confirmation, checks bag space and balance, sends
 * the purchase to the server, and then shows the result panel whether or not the purchase
 * succeeded.
 */
using UnityEngine;
using System.Collections;


public class CTreasureBoxMarketPanel : MonoBehaviour {
	
	JsonOrg.JsonObject treasureBox_Source;
	
	void Awake()
	{
		treasureBox_Source = new JsonOrg.JsonObject();
	}
	
	public void OnMarket()
	{
	}
	
	
	private int TreasureBoxPrice
	{
		set
		{	
			UILabel lbPrice = transform.FindChild("TreasureBoxPanel").FindChild("button").FindChild("Label").GetComponent<UILabel>();
			// The space in the custom format is a literal between digit placeholders, so 12345
			// shows as "12 345".
			lbPrice.text = value.ToString("# ##0");
		}
	}
	private int OldTreasureBoxPrice
	{
		set
		{	
			UILabel lbPrice = transform.FindChild("OldTreasureBoxPanel").FindChild("button").FindChild("Label").GetComponent<UILabel>();
			lbPrice.text = value.ToString("# ##0");
		}
	}
	
	// Use this for initialization
	void Start () {
		TreasureBoxPrice = CConfigEx.ConfigInfo.TreasureBox_Price;		
		OldTreasureBoxPrice = CConfigEx.ConfigInfo.Old_TreasureBox_Price;		
	}
	
	IEnumerator CoBuyTreasureBox(int iId)
	{
 		CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
		// Any id other than 11 or 12 leaves the buy panel's previous message in place.
		switch(iId)
		{
		case 11 : 
			CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseTreasureBox");
			break;
		case 12 : 
			CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseOldTreasureBox");
            break;
        }
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));

        // Declining resets MenuMode; the later early exits leave it as it was set before the
        // confirmation.
        if (!CLobbyManager.THIS.IBuyNowPanel.Result)
        {
			CLobbyManager.THIS.MenuMode = false;
            yield break;
		}
        // A bag holding 60 or more items stops the purchase before any balance check or server
        // call.
        if (60 <= CInventory.Instance.m_UserItemData.Data.Count)
        {
            CLobbyManager.THIS.IContinuePanel.Title = Localization.Get("BAGISFULL");
            CLobbyManager.THIS.IContinuePanel.Message = Localization.Get("BAGISFULL_TRYLATER");
            CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IContinuePanel.gameObject, true);
            yield break;
        }

        switch (iId)
        {
        case 11:
			// The local balance check only decides whether the request is sent; what the result
			// panel shows comes from PurchaseTreasureBoxResult.
			if (CUserInfo.Instance.Gold < CConfigEx.ConfigInfo.TreasureBox_Price) 
			{
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughGoldPanel.gameObject, true);
				yield break;
			}
            break;
        case 12:
			if (CUserInfo.Instance.Diamond < CConfigEx.ConfigInfo.Old_TreasureBox_Price)
			{
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughDiamondPanel.gameObject, true);
				yield break;
			}
            break;
        }

        CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
        CLobbyManager.THIS.ShowLoadingProgress(true);
        // The loading indicator stays up for the whole server call and is hidden before the result
        // is read.
        yield return StartCoroutine(CServerManager.Instance.CoPurchaseTreasureBox(iId));
        CLobbyManager.THIS.ShowLoadingProgress(false);
        if (CServerManager.Instance.PurchaseTreasureBoxResult)
        {
            CLobbyManager.THIS.UpdateUserInfo();

			// On success the user info is refreshed first; then the result panel receives the
			// bought item and the box id.
			CLobbyManager.THIS.IResultBuyTreasureBoxPanel.SetItem = CServerManager.Instance.PurchaseTreasureBoxItem;
			CLobbyManager.THIS.IResultBuyTreasureBoxPanel.PanelOption = true;
			CLobbyManager.THIS.IResultBuyTreasureBoxPanel.BoxType = iId;
            CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyTreasureBoxPanel.gameObject, true);
        } else {
			CLobbyManager.THIS.IResultBuyTreasureBoxPanel.PanelOption = false;
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyTreasureBoxPanel.gameObject, true);
		}
    }

    public void OnBuyTreasureBox_Gold()
    {
        StartCoroutine(CoBuyTreasureBox(11));
    }

    public void OnBuyTreasureBox_Diamod()
    {
        StartCoroutine(CoBuyTreasureBox(12));
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ITreasureBoxMarketPanel.gameObject, false, false);
    }
}
