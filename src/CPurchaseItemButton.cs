/*
 * Shop button that buys diamonds or gold, chosen by m_strPurchaseName, in the quantity
 * m_iPurchaseItemCount. Diamonds go through a store purchase in CPurchaseManager, and the server
 * is then asked to consume it using the purchase's success argument. Gold is bought on the server
 * after a local diamond check. Both end on a result panel whose PanelOption tells success from
 * failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CPurchaseItemButton : MonoBehaviour
{
    public string m_strPurchaseName;
    public int m_iPurchaseItemCount;

    private string m_strProductId;
    private UILabel m_lbPrice;

    void Awake()
    {
        m_lbPrice = transform.FindChild("Label").GetComponent<UILabel>();
    }

    /// <summary>
    /// The product id is built only for diamonds: a fixed prefix with the count appended, so a
    /// count of 10 ends in ".10".
    /// </summary>
    void OnEnable()
    {
        if (string.Compare(m_strPurchaseName, "Diamond") == 0)
        {
            m_strProductId = "com.vellaren.goldpoptale.kakao.dia." + m_iPurchaseItemCount.ToString();
        }
    }

    void OnClick()
    {
        // A name other than "Diamond" or "Gold" makes the click do nothing.
        switch (m_strPurchaseName)
        {
            case "Diamond":
                StartCoroutine(CoPurchaseDiamond());
                break;

            case "Gold":
                StartCoroutine(CoPurchaseGold());
                break;
        }
    }

    private IEnumerator CoPurchaseDiamond()
    {
        CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseDiamondMessage");
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));
        if (CLobbyManager.THIS.IBuyNowPanel.Result)
        {
            CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            // The loading indicator stays up through both the store purchase and the server
            // consumption. It is hidden only after the result panel has been requested.
            CLobbyManager.THIS.ShowLoadingProgress(true);
            yield return StartCoroutine(CPurchaseManager.Instance.CoPurchaseDiamond(m_iPurchaseItemCount));
            if (CPurchaseManager.Instance.PurchaseProductResult)
            {
                // The server step runs only after a successful store purchase. A failure at either
                // step shows the same panel with PanelOption false.
                yield return StartCoroutine(CServerManager.Instance.CoConsumeDiamond(CPurchaseManager.Instance.m_joPurchaseSucceededArg));
                if (CServerManager.Instance.ConsumeDiamondResult)
                {
                    CLobbyManager.THIS.UpdateUserInfo();

                    CLobbyManager.THIS.IResultBuyDiamondPanel.DiamondCount = m_iPurchaseItemCount;
                    CLobbyManager.THIS.IResultBuyDiamondPanel.PanelOption = true;
                    CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyDiamondPanel.gameObject, true);
                }
                else
                {
                    CLobbyManager.THIS.IResultBuyDiamondPanel.DiamondCount = m_iPurchaseItemCount;
                    CLobbyManager.THIS.IResultBuyDiamondPanel.PanelOption = false;
                    CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyDiamondPanel.gameObject, true);
                }
            }
            else
            {
                CLobbyManager.THIS.IResultBuyDiamondPanel.DiamondCount = m_iPurchaseItemCount;
                CLobbyManager.THIS.IResultBuyDiamondPanel.PanelOption = false;
                CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyDiamondPanel.gameObject, true);
            }
            CLobbyManager.THIS.ShowLoadingProgress(false);
        }
        else
        {
            // Cancelling restores the panels hidden for the buy-now dialog.
            CLobbyManager.THIS.RefreshShowPanel();
        }
    }

    private IEnumerator CoPurchaseGold()
    {
        CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseGoldMessage");
        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));
        if (CLobbyManager.THIS.IBuyNowPanel.Result)
        {
            // The diamond amount checked is the count times 1000. For example, a count of 3 passes
            // 3000.
            if (!CPurchaseManager.HasEnoughDiamond_BuyGold(m_iPurchaseItemCount * 1000))
            {
                CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughDiamondPanel.gameObject, true);
                yield break;
            }


            CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            CLobbyManager.THIS.ShowLoadingProgress(true);
            yield return StartCoroutine(CServerManager.Instance.CoPurchaseGold(m_iPurchaseItemCount));
            CLobbyManager.THIS.ShowLoadingProgress(false);

            if (CServerManager.Instance.PurchaseGoldResult)
            {
                CLobbyManager.THIS.UpdateUserInfo();

                CLobbyManager.THIS.IResultBuyGoldPanel.PanelOption = true;
                CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyGoldPanel.gameObject, true);
            }
            else
            {
                CLobbyManager.THIS.IResultBuyGoldPanel.PanelOption = false;
                CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultBuyGoldPanel.gameObject, true);
            }
        }
        else
        {
            // Cancelling restores the panels hidden for the buy-now dialog.
            CLobbyManager.THIS.RefreshShowPanel();
        }
    }
}
