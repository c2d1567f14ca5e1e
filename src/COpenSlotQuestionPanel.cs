/*
 * Offers to open the next inventory slot for gold or diamonds. OnEnable shows the two prices from
 * config according to how many slots are open. The buttons pass a currency type (1 gold, 2
 * diamond) and a slot number to CoOpenSlot. CoOpenSlot asks for confirmation, checks the local
 * balance, calls the server under a loading indicator and reports success or failure. After an
 * attempt that reaches the server, it hides itself and refreshes any open inventory or level
 * popup.
 */
using System.Collections;
using UnityEngine;

public class COpenSlotQuestionPanel : MonoBehaviour
{
    int m_iGoldPrice;
    int m_iDiamondPrice;

    /// <summary>
    /// Setting a price also writes it to the button label with the custom format "# ##0". The
    /// stored value is what CoOpenSlot compares balances against.
    /// </summary>
    int GoldPrice
    {
        set
        {
            m_iGoldPrice = value;
            transform.FindChild("OpenSlot").FindChild("GoldButton").FindChild("Label").GetComponent<UILabel>().text = value.ToString("# ##0");

        }
        get
        {
            return m_iGoldPrice;
        }
    }
    int DiamondPrice
    {
        set
        {
            m_iDiamondPrice = value;
            transform.FindChild("OpenSlot").FindChild("DiaButton").FindChild("Label").GetComponent<UILabel>().text = value.ToString("# ##0");
        }
        get
        {
            return m_iDiamondPrice;
        }
    }

    void OnEnable()
    {
        // With 2 slots open the slot 3 prices apply, and with 3 the slot 4 prices. Any other count
        // keeps the previous values, which are 0 before any were set.
        if (CInventory.Instance.m_iOpenSlotCount == 2)
        {
            GoldPrice = CConfigEx.ConfigInfo.OpenSlot_3_Price_Gold;
            DiamondPrice = CConfigEx.ConfigInfo.OpenSlot_3_Price_Diamond;
        }
        else if (CInventory.Instance.m_iOpenSlotCount == 3)
        {
            GoldPrice = CConfigEx.ConfigInfo.OpenSlot_4_Price_Gold;
            DiamondPrice = CConfigEx.ConfigInfo.OpenSlot_4_Price_Diamond;
        }
    }

    public void OnOpenSlot_GoldButton()
    {
        // The slot number sent equals the open count, 2 or 3; any other count sends 0.
        int iOpenSlotNo = 0;
        if (CInventory.Instance.m_iOpenSlotCount == 2)
        {
            iOpenSlotNo = 2;
        }
        else if (CInventory.Instance.m_iOpenSlotCount == 3)
        {
            iOpenSlotNo = 3;
        }

        StartCoroutine(CoOpenSlot(1, iOpenSlotNo));
    }

    public void OnOpenSlot_DiaButton()
    {
        int iOpenSlotNo = 0;
        if (CInventory.Instance.m_iOpenSlotCount == 2)
        {
            iOpenSlotNo = 2;
        }
        else if (CInventory.Instance.m_iOpenSlotCount == 3)
        {
            iOpenSlotNo = 3;
        }
        StartCoroutine(CoOpenSlot(2, iOpenSlotNo));
    }

    IEnumerator CoOpenSlot(int iType, int iSlotNo)
    {
        CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
        CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseSlotMessage");

        CLobbyManager.THIS.MenuMode = true;
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));
        // Declining skips everything except the final RefreshShowPanel.
        if (CLobbyManager.THIS.IBuyNowPanel.Result)
        {
            //M 재화가 충분한지 확인
            if (iType == 1)
            {
                // A short balance opens the matching not-enough panel and ends here, without the
                // later RefreshShowPanel or closing this panel.
                if (CUserInfo.Instance.Gold < GoldPrice)
                {
                    CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughGoldPanel.gameObject, true, false);
                    yield break;
                }
            }
            else if (iType == 2)
            {
                if (CUserInfo.Instance.Diamond < DiamondPrice)
                {
                    CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
                    yield break;
                }
            }
            
            CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
            CLobbyManager.THIS.ShowLoadingProgress(true);
            // The server result is read from OpenSlotResult and OpenSlotError after the call
            // finishes.
            yield return StartCoroutine(CServerManager.Instance.CoOpenSlot(iType, iSlotNo));
            CLobbyManager.THIS.ShowLoadingProgress(false);

            if (CServerManager.Instance.OpenSlotResult)
            {
                //M 슬롯 오픈 성공
                CLobbyManager.THIS.IOkPanel.Title = Localization.Get("OpenSlotSucces");
                CLobbyManager.THIS.IOkPanel.Message = Localization.Get("SuccessEquip"); 
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                CLobbyManager.THIS.RefreshShowPanel();

                // User info is updated after the success notice closes, and then open popups are
                // refreshed.
                CLobbyManager.THIS.UpdateUserInfo();

                if (null != CLobbyManager.THIS.m_CInventoryPanel && CLobbyManager.THIS.m_CInventoryPanel.gameObject.activeSelf)
                {
                    CLobbyManager.THIS.m_CInventoryPanel.Refresh();
                }

                if (null != CLobbyManager.THIS.m_COpenLevelPanel && CLobbyManager.THIS.m_COpenLevelPanel.gameObject.activeSelf)
                {
                    // Refresh puts the level popup back on face 1, so DoReady follows to return it
                    // to the booster face without animation.
                    CLobbyManager.THIS.m_COpenLevelPanel.Refresh();
                    CLobbyManager.THIS.m_COpenLevelPanel.DoReady();
                }
            }
            else
            {
                CLobbyManager.THIS.IOkPanel.Title = Localization.Get("OpenSlotFailed");
                CLobbyManager.THIS.IOkPanel.Message = Localization.Get("FailedtoOpenNewSlot");
                //M 재화가 부족해서 실패 했습니다.
                if (null != CServerManager.Instance.OpenSlotError)
                {
                    // The server error text picks a more specific message: "gold shortage" or
                    // "diamond shortage" replaces the generic failure text.
                    if (CServerManager.Instance.OpenSlotError.Contains("gold shortage"))
                    {
                        CLobbyManager.THIS.IOkPanel.Message = Localization.Get("NOTENOUGHGOLD");
                    }
                    else if (CServerManager.Instance.OpenSlotError.Contains("diamond shortage"))
                    {
                        CLobbyManager.THIS.IOkPanel.Message = Localization.Get("NOTENOUGHDIAMOND");
                    }
                }
                CLobbyManager.THIS.MenuMode = true;
                yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
                CLobbyManager.THIS.RefreshShowPanel();
            }

            // 슬롯 오픈 종료
            // 다시 슬롯 오픈 창으로
            CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);
        }
        CLobbyManager.THIS.RefreshShowPanel();
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel(gameObject, false, false);
    }
}
