/*
 * Tells the player the game cannot go on as it is. When CanRetry is true, OK runs a paid continue
 * flow: a buy-now confirmation, a local diamond check, a server retry request, and on success 5
 * extra moves and a reinitialised board. When CanRetry is false, OK and Cancel both hide the panel
 * and report the level as failed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CNoMoreMatchPanel : MonoBehaviour {

	UILabel m_lbMessage;
	UILabel m_lbBonusMessage;
	Transform m_ContinueButton;
	bool m_bCanRetry = true;

	/// <summary>
	/// The setter changes the message and shows the bonus text and continue button only when a
	/// retry is allowed. It uses labels cached in Awake, so it must not be set before Awake runs.
	/// </summary>
	public bool CanRetry {
		set {
			m_bCanRetry = value;

			if(m_bCanRetry) {
				m_lbMessage.text = Localization.Get("Purchasetoget");
				m_lbBonusMessage.gameObject.SetActive(true);
				m_ContinueButton.gameObject.SetActive(true);
			}
			else {
				m_lbMessage.text = Localization.Get("Youcannotcontinuethegame");
				m_lbBonusMessage.gameObject.SetActive(false);
				m_ContinueButton.gameObject.SetActive(false);
			}

		}
		get {
			return m_bCanRetry;
		}
	}

	void Awake() {
		m_lbMessage = transform.FindChild("MessageView").FindChild("Message").GetComponent<UILabel>();
		m_lbBonusMessage = transform.FindChild("MessageView").FindChild("BonusMessage").GetComponent<UILabel>();
		m_ContinueButton = transform.FindChild("ContinueButton");
	}

	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;
	}

	public void OnOk() {
		if(CanRetry) {
			StartCoroutine(CoRetryLevel());
		}
		else {
			CGameManager.THIS.ReqShowPanel(gameObject, false, true);
			CGameManager.THIS.ReqLevelFailed();
		}
	}

	IEnumerator CoRetryLevel() {
		CGameManager.THIS.IBuyNowPanel.Title = Localization.Get("PlayContinue");
		CGameManager.THIS.IBuyNowPanel.Message = Localization.Get("PlayContinueMessage");
		// MenuMode is turned on before the buy-now panel opens and is not turned off in this
		// coroutine.
		CGameManager.THIS.MenuMode = true;
		yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CGameManager.THIS.IBuyNowPanel));
		// The panel state is refreshed as soon as the buy-now panel closes, before its result is
		// read, so this happens even when the player declines.
		CGameManager.THIS.RefreshShowPanel();

		if(CGameManager.THIS.IBuyNowPanel.Result == false) {
			yield break;
		}

		// The diamond balance is only compared with the configured retry price here. Nothing is
		// deducted in this method.
		if(CUserInfo.Instance.Diamond < CConfigEx.ConfigInfo.Retry_Level_Price) {
				CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
			yield break;
		}

		CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
		CGameManager.THIS.ShowLoadingProgress(true);
		// The server retry request runs while the loading indicator is shown, and the indicator is
		// hidden again whatever the result.
		yield return StartCoroutine(CServerManager.Instance.CoRetryLevel());
		CGameManager.THIS.ShowLoadingProgress(false);
		
		// If the server reports failure, this panel stays open and no game state changes.
		if(CServerManager.Instance.RetryLevelResult == true) {
			// A successful retry adds exactly 5 moves, clears the completed flag and reinitialises
			// the board before this panel is hidden.
			CGameManager.THIS.LeftMoves = CGameManager.THIS.LeftMoves + 5; 
			CGameManager.THIS.LevelCompleted = false;
			CBoardManager.THIS.InitManager();
			CGameManager.THIS.ReqShowPanel(gameObject, false, false);
			
		}

	}

	public void OnCancel() {
		CGameManager.THIS.ReqShowPanel(gameObject, false, true);
		CGameManager.THIS.ReqLevelFailed();
	}
}
