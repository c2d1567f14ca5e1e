/*
 * Handles an instant purchase. Unlike the booster button it skips the buy-now confirmation and
 * goes straight to a local balance check. It then makes the same server booster-purchase call with
 * this button's name and commodity. On success it reloads the toolbox settings before showing the
 * success panel. A failure shows an OK panel titled "Instant Buy".
 */
using UnityEngine;
using System.Collections;

public class CPurchaseInstantButton : MonoBehaviour 
{
	public	string m_strPurchaseName;
	string m_strProductId;
	UILabel	m_lbPrice;
	// Diamond, Gold
	public	string	m_strCommodity;
	
	void Awake()
	{
		m_lbPrice = transform.FindChild("Label").GetComponent<UILabel>();
	}
	
	void OnClick()
	{
		StartCoroutine (CoPurchaseInstant());
	}
    
    IEnumerator CoPurchaseInstant()
	{
		// 금액이 부족하면 Buy Diamond or Gold 판넬 띄우기
		if (!CPurchaseManager.HasEnoughInstantPurchase(m_strPurchaseName, m_strCommodity))
		{
			// Only an exact "Gold" opens the gold shortfall panel. Every other value opens the
			// diamond one.
			if(m_strCommodity == "Gold")
			{
				CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughGoldPanel.gameObject, true, false);
			}
			else
			{
				CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
			}
			yield break;
		}
        
        CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
        CGameManager.THIS.MenuMode = true;
        CGameManager.THIS.ShowLoadingProgress(true);
        yield return StartCoroutine(CServerManager.Instance.CoPurchaseBooster(m_strPurchaseName, m_strCommodity));
        CGameManager.THIS.ShowLoadingProgress(false);
        
        // The panel stack is refreshed after the server call whatever its result. On success it is
        // refreshed again once the toolbox has reloaded.
        CGameManager.THIS.RefreshShowPanel();

        if (CServerManager.Instance.PurchaseBoosterResult)
        {
            // The toolbox settings are reloaded so the newly bought item is reflected before the
            // success message.
            CGameManager.THIS.m_CToolBox.LoadToolBoxSetting();
            CGameManager.THIS.RefreshShowPanel();

            CGameManager.THIS.IOkPanel.Title = Localization.Get("Booster Buy");
            CGameManager.THIS.IOkPanel.Message = Localization.Get("PurchaseOK");
        	
            CGameManager.THIS.MenuMode = true;
       	    yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CGameManager.THIS.IOkPanel));
            CGameManager.THIS.RefreshShowPanel();
        }   
        else
        {
            CGameManager.THIS.IOkPanel.Title = Localization.Get("Instant Buy");
            CGameManager.THIS.IOkPanel.Message = Localization.Get("PurchaseFail");

            CGameManager.THIS.MenuMode = true;
            yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CGameManager.THIS.IOkPanel));
            CGameManager.THIS.RefreshShowPanel();
        }
    }
}
