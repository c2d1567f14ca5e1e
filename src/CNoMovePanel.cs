/*
 * Sells five extra moves for diamonds from within a level, or lets the player give up. OnEnable
 * lays out the buttons through SortButtons. The diamond button runs CoRetryLevel, which confirms
 * through the shared buy-now panel, checks the local diamond balance against Retry_Level_Price and
 * asks the server to retry. On success it adds five moves, clears LevelCompleted, reinitialises
 * the board, hides this panel and deducts the price locally. Cancel hides the panel and reports
 * the level as failed.
 */
using UnityEngine;
using System.Collections;

public class CNoMovePanel : MonoBehaviour
{
    GameObject m_DiaPurchaseButton;
    GameObject m_InviteFriendButton;

    void Awake()
    {
        // Both children are found by exact name. SortButtons dereferences them, and Unity runs
        // Awake before OnEnable, so they are set by the first Refresh.
        m_DiaPurchaseButton = transform.FindChild("DiaPurchaseButton").gameObject;
        m_InviteFriendButton = transform.FindChild("InviteFriendButton").gameObject;
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        SortButtons();
    }

    public void SortButtons()
    {
        // Only y and z are kept. x is replaced by a fixed value, so calling this repeatedly gives
        // the same layout instead of drifting.
        Vector3 posOrg_DiaBtn = m_DiaPurchaseButton.transform.localPosition;
        Vector3 posOrg_InviteBtn = m_InviteFriendButton.transform.localPosition;

        // With this flag true, the condition short-circuits and the first branch runs whatever the
        // last completed level is. The else branch is reached only if the flag is false and the
        // level is below 100.
        bool forceDisable = true;

        if (forceDisable || 100 <= CUserInfo.Instance.LastCompleteLevelNo)
        {
            //친구로부터보너스버튼 비활성화
            m_DiaPurchaseButton.transform.localPosition = new Vector3(0, posOrg_DiaBtn.y, posOrg_DiaBtn.z);
            m_InviteFriendButton.SetActive(false);
        }
        else
        {
            //보석구입 버튼 왼쪽으로 이동후 "친구로부터 보너스" 버튼 활성화
            m_DiaPurchaseButton.transform.localPosition = new Vector3(-100, posOrg_DiaBtn.y, posOrg_DiaBtn.z);
            m_InviteFriendButton.SetActive(true);
        }
    }

    public void OnDiaPurchaseButton()
    {
        StartCoroutine (CoRetryLevel());
    }

    public void OnInviteFriendButton()
    {
        CGameManager.THIS.IInviteBestFriendPanel.SetMode = 1;
        CGameManager.THIS.IInviteBestFriendPanel.Refresh();
        CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IInviteBestFriendPanel.gameObject, true, false);
    }

    IEnumerator CoRetryLevel()
    {
        // The buy-now panel is shared, so its title and message are set before every showing.
        CGameManager.THIS.IBuyNowPanel.Title = Localization.Get("PlayContinue");
        CGameManager.THIS.IBuyNowPanel.Message = Localization.Get("PlayContinueMessage");

        CGameManager.THIS.MenuMode = true;
        // This waits until the confirmation panel closes, then refreshes the panel stack before
        // its Result is read.
        yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CGameManager.THIS.IBuyNowPanel));
        CGameManager.THIS.RefreshShowPanel();
        // Declining ends here, with no server call and no charge.
        if (!CGameManager.THIS.IBuyNowPanel.Result) yield break;
        
        // The comparison is strict, so a balance exactly equal to the price goes on to the server.
        if (CUserInfo.Instance.Diamond < CConfigEx.ConfigInfo.Retry_Level_Price)
        {
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
            yield break;
        }

        CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
        CGameManager.THIS.ShowLoadingProgress(true);
        // The loading indicator is hidden after the call whatever the outcome. On failure nothing
        // further is shown and this panel stays open.
        yield return StartCoroutine(CServerManager.Instance.CoRetryLevel());
        CGameManager.THIS.ShowLoadingProgress(false);

        if (CServerManager.Instance.RetryLevelResult)
        {
            CGameManager.THIS.LeftMoves += 5;
            CGameManager.THIS.LevelCompleted = false;
            
            CBoardManager.THIS.InitManager();

            CGameManager.THIS.ReqShowPanel(gameObject, false, false);
            
            // The price leaves the local balance only after the server reports success. This
            // happens after the board reset and after this panel is hidden.
            CUserInfo.Instance.Diamond -= CConfigEx.ConfigInfo.Retry_Level_Price;
        }
    }

    public void OnCancel()
    {
        CGameManager.THIS.ReqShowPanel(gameObject, false, true);
        // The panel is hidden first, then the level is reported as failed.
        CGameManager.THIS.ReqLevelFailed();
    }
}
