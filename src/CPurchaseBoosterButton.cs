/*
 * Lobby button that buys the booster named by m_strPurchaseName with m_strCommodity. A click asks
 * for confirmation, checks the local balance, then runs the server purchase behind a loading
 * indicator and reports the result in the OK panel.
 */
using UnityEngine;
using System.Collections;

public class CPurchaseBoosterButton : MonoBehaviour {

    private CLobbyManager m_lm;
    public string m_strPurchaseName;
    private string m_strProductId;
    private UILabel m_lbPrice;
    /// <summary>
    /// Must be exactly "Gold" to be treated as gold; any other value is handled as diamonds below.
    /// </summary>
    public string m_strCommodity; // 구매 방식 : Gold or Dia
    
    void Awake()
    {
        m_lm = GameObject.Find("LobbyManager").GetComponent<CLobbyManager>();
        m_lbPrice = transform.FindChild("Label").GetComponent<UILabel>();
    }

    void OnClick()
    {
        StartCoroutine(CoPurchaseBooster());
    }

    private IEnumerator CoPurchaseBooster()
    {
        m_lm.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        m_lm.IBuyNowPanel.Message = Localization.Get("BoosterPurchase");
        m_lm.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(m_lm.IBuyNowPanel));
        if (m_lm.IBuyNowPanel.Result)
        {
            // The balance is checked locally before any server call. When it is short, the
            // matching not-enough panel opens and the purchase stops.
            if (!CPurchaseManager.HasEnoughBoosterItemPurchase(m_strPurchaseName, m_strCommodity))
            {
                if (m_strCommodity == "Gold")
                {
                    m_lm.ReqShowPanel(m_lm.INotEnoughGoldPanel.gameObject, true);
                }
                else
                {
                    m_lm.ReqShowPanel(m_lm.INotEnoughDiamondPanel.gameObject, true);
                }
                yield break;
            }


            m_lm.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            m_lm.ShowLoadingProgress(true);
            // The loading indicator covers only the server call and is hidden before the result
            // dialog.
            yield return StartCoroutine(CServerManager.Instance.CoPurchaseBooster(m_strPurchaseName, m_strCommodity));
            m_lm.ShowLoadingProgress(false);

            if (CServerManager.Instance.PurchaseBoosterResult)
            {
                // User info is refreshed before the dialog so the new balance is shown. After the
                // dialog closes, the booster market is closed if it is open, and an open level
                // panel reloads its booster info.
                m_lm.UpdateUserInfo();

                m_lm.IOkPanel.Title = Localization.Get("Booster Buy");
                m_lm.IOkPanel.Message = Localization.Get("PurchaseOK");
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(m_lm.IOkPanel));
                m_lm.RefreshShowPanel();
                
                // 부스터 상점 창 날려줌
                if(m_lm.m_CBoosterMarketPanel != null && m_lm.m_CBoosterMarketPanel.gameObject.activeSelf)
                {
                    m_lm.ReqShowPanel(m_lm.m_CBoosterMarketPanel.gameObject, false, true);
                }

                if(m_lm.m_COpenLevelPanel != null && m_lm.m_COpenLevelPanel.gameObject.activeSelf)
                {
                    m_lm.m_COpenLevelPanel.RefreshBoosterInfo();
                }
            }
            else
            {
                m_lm.IOkPanel.Title = Localization.Get("Booster Buy");
                m_lm.IOkPanel.Message = Localization.Get("PurchaseFail");
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(m_lm.IOkPanel));
                m_lm.RefreshShowPanel();
            }
        }
        else
        {
            // A cancelled purchase still needs RefreshShowPanel to restore the panels hidden for
            // the buy-now dialog.
            m_lm.RefreshShowPanel();
        }
    }
}
