/*
 * Buys diamonds or gold, chosen by m_strPurchaseName, in the amount m_iPurchaseItemCount. Both
 * paths first confirm through the shared buy-now panel. Diamonds go through CPurchaseManager's
 * store purchase; after a store success the server consumes the purchase record, and if that
 * succeeds it runs an update. Gold is bought from the server after a local diamond check. Each
 * path ends by showing its result panel in success or failure mode.
 */
using UnityEngine;
using System.Collections;

public class CPurchaseItemButton_Level : MonoBehaviour 
{
	public	string m_strPurchaseName;
	/// <summary>
	/// The count is sent with the purchase, shown on the diamond result panel, and multiplied for
	/// the gold balance check.
	/// </summary>
	public	int	m_iPurchaseItemCount;
	string m_strProductId;
	UILabel	m_lbPrice;
	
	void Awake()
	{
		m_lbPrice = transform.FindChild("Label").GetComponent<UILabel>();
	}
	
	void OnEnable()
	{
	}
	
	void OnClick()
	{
		// Only the exact names "Diamond" and "Gold" start a purchase. Any other value makes the
		// click do nothing.
		switch(m_strPurchaseName)
		{
		case "Diamond":
				StartCoroutine (CoPurchaseDiamond());
			break;
		case "Gold":
				StartCoroutine (CoPurchaseGold());
			break;
		default:
			break;
		}
	}
    
    IEnumerator CoPurchaseDiamond()
    {
        CGameManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        CGameManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseDiamondMessage");

        CGameManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CGameManager.THIS.IBuyNowPanel));

        if (CGameManager.THIS.IBuyNowPanel.Result)
        {
            CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            CGameManager.THIS.ShowLoadingProgress(true);
            yield return StartCoroutine(CPurchaseManager.Instance.CoPurchaseDiamond(m_iPurchaseItemCount));
            if (CPurchaseManager.Instance.PurchaseProductResult)
            {
                // 성공하면 Diamond 소모
                yield return StartCoroutine(CServerManager.Instance.CoConsumeDiamond(CPurchaseManager.Instance.m_joPurchaseSucceededArg));
                if (CServerManager.Instance.ConsumeDiamondResult)
                {
                    yield return StartCoroutine(CServerManager.Instance.CoDoUpdate());
                }
            }
            // The loading indicator covers the whole chain of store purchase, consume and update.
            CGameManager.THIS.ShowLoadingProgress(false);

            // Success or failure on the result panel depends only on the store result. The consume
            // and update results do not change which mode is shown.
            if (CPurchaseManager.Instance.PurchaseProductResult)
            {
                CGameManager.THIS.IResultBuyDiamondPanel.DiamondCount = m_iPurchaseItemCount;
                CGameManager.THIS.IResultBuyDiamondPanel.PanelOption = true;
                CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IResultBuyDiamondPanel.gameObject, true, false);
            }
            else
            {
                CGameManager.THIS.IResultBuyDiamondPanel.DiamondCount = m_iPurchaseItemCount;
                CGameManager.THIS.IResultBuyDiamondPanel.PanelOption = false;
                CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IResultBuyDiamondPanel.gameObject, true, false);
            }
        }
        else
        {
            // Declining only refreshes the panel stack.
            CGameManager.THIS.RefreshShowPanel();
        }
    }
    
    IEnumerator CoPurchaseGold()
    {
        CGameManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        CGameManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseGoldMessage");

        CGameManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CGameManager.THIS.IBuyNowPanel));

        if (CGameManager.THIS.IBuyNowPanel.Result)
        {
            // Diamond로 Gold 구매할 땐 Diamond 액수를 강제로 확인한다(DB 정보가 변경되지 않는 방법이 없는 것 같음)
            if (!CPurchaseManager.HasEnoughDiamond_BuyGold(m_iPurchaseItemCount * 1000))
            {
                CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
                // A shortfall shows the diamond panel and stops before any server call.
                yield break;
            }
            
            CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            CGameManager.THIS.ShowLoadingProgress(true);
            yield return StartCoroutine(CServerManager.Instance.CoPurchaseGold(m_iPurchaseItemCount));
            CGameManager.THIS.ShowLoadingProgress(false);

            if (CServerManager.Instance.PurchaseGoldResult)
            {
                CGameManager.THIS.IResultBuyGoldPanel.PanelOption = true;
                CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IResultBuyGoldPanel.gameObject, true, false);
            }
            else
            {
                // In failure mode the gold result panel's button leads to the diamond market.
                CGameManager.THIS.IResultBuyGoldPanel.PanelOption = false;
                CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IResultBuyGoldPanel.gameObject, true, false);
            }
        }
        else
        {
            // Declining only refreshes the panel stack.
            CGameManager.THIS.RefreshShowPanel();
        }
    }

}
