/*
 * Buys the booster named by m_strPurchaseName with the currency named by m_strCommodity. A click
 * runs CoPurchaseBooster: confirm in the buy-now panel, check the local balance, call the server,
 * then show a success or failure OK panel. After a success it closes the booster market panel if
 * that is active, and reloads the retry panel's booster slots if that is active.
 */
using UnityEngine;
using System.Collections;

public class CPurchaseBoosterButton_Level : MonoBehaviour 
{
	/// <summary>
	/// Purchase name and commodity are set on the component. They are passed unchanged to
	/// CPurchaseManager and CServerManager.
	/// </summary>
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
		StartCoroutine (CoPurchaseBooster());
	}
    
    IEnumerator CoPurchaseBooster()
    {
        CGameManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        CGameManager.THIS.IBuyNowPanel.Message = Localization.Get("BoosterPurchase");

        CGameManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CGameManager.THIS.IBuyNowPanel));
        CGameManager.THIS.RefreshShowPanel();

        if (CGameManager.THIS.IBuyNowPanel.Result)
        {
            // 금액이 부족하면 Buy Diamond or Gold 판넬 띄우기
            if (!CPurchaseManager.HasEnoughBoosterItemPurchase(m_strPurchaseName, m_strCommodity))
			{
				// This comparison is exact and case-sensitive. Any other commodity value,
				// including "gold", opens the diamond shortfall panel.
				if(m_strCommodity == "Gold")
				{
					CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughGoldPanel.gameObject, true, false);
				}
				else
				{
					CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
				}
				// A shortfall stops before any server call, so nothing is charged.
				yield break;
			}
            
            CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            CGameManager.THIS.ShowLoadingProgress(true);
            yield return StartCoroutine(CServerManager.Instance.CoPurchaseBooster(m_strPurchaseName, m_strCommodity));
            CGameManager.THIS.ShowLoadingProgress(false);

            if (CServerManager.Instance.PurchaseBoosterResult)
            {
                CGameManager.THIS.IOkPanel.Title = Localization.Get("Booster Buy");
                CGameManager.THIS.IOkPanel.Message = Localization.Get("PurchaseOK");

                CGameManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CGameManager.THIS.IOkPanel));
                CGameManager.THIS.RefreshShowPanel();
                
                // Each panel is checked for null and then for being active. Only an open panel is
                // closed or refreshed.
                if (null != CGameManager.THIS.m_CBoosterMarketPanel)
                {
                    if (CGameManager.THIS.m_CBoosterMarketPanel.gameObject.activeSelf)
                    {
                        CGameManager.THIS.ReqShowPanel(CGameManager.THIS.m_CBoosterMarketPanel.gameObject, false, true);
                    }
                }
                

                if (null != CGameManager.THIS.m_CRetryLevelPanel)
                {
                    if (CGameManager.THIS.m_CRetryLevelPanel.gameObject.activeSelf)
                    {
                        // The retry panel's slots are reloaded so they show the new booster
                        // counts.
                        CGameManager.THIS.m_CRetryLevelPanel.RefreshBoosterInfo();
                    }
                }
            }   
            else
            {
                CGameManager.THIS.IOkPanel.Title = Localization.Get("Booster Buy");
                CGameManager.THIS.IOkPanel.Message = Localization.Get("PurchaseFail");

                CGameManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CGameManager.THIS.IOkPanel));
                CGameManager.THIS.RefreshShowPanel();
            }
        }
        else
        {
            // Declining only refreshes the panel stack.
            CGameManager.THIS.RefreshShowPanel();
        }
    }
}
