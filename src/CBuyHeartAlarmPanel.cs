/*
 * Drives the panel shown while the player waits for hearts: it displays a countdown and lets the
 * player buy hearts with diamonds or ask friends for them. CoBuyHeart first waits on a buy-now
 * confirmation, then stops at a full heart count of 5 or at a diamond balance below the configured
 * heart price. Otherwise it runs the server purchase behind a loading indicator and opens the
 * result panel. HeartWaitingTime takes a number of seconds and writes it to the label as minutes
 * and seconds.
 */
using UnityEngine;
using System.Collections;

public class CBuyHeartAlarmPanel : MonoBehaviour {
	
	UILabel m_lbTime;
	long m_lHeartWaitingTime;

	void Awake()
	{
		m_lbTime = transform.FindChild("TimeLabel").GetComponent<UILabel>();
	}

	void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IBuyHeartAlarmPanel.gameObject, false, false);
	}

	public void OnBuyHeartFullSetButton()
	{
		StartCoroutine(CoBuyHeart());
	}

	IEnumerator CoBuyHeart()
	{
		CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
		CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseHeartMessage");
		
		CLobbyManager.THIS.MenuMode = true;
		
		yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));

		// A declined confirmation skips every check and goes straight to RefreshShowPanel at the
		// end.
		if(CLobbyManager.THIS.IBuyNowPanel.Result)
		{
			// 하트가 맥스인지 체크
			if(CUserInfo.Instance.HeartCount >= 5)
			{
				// 이미 하트가 완전합니다
				CLobbyManager.THIS.IOkPanel.Title = Localization.Get("PurchaseHeart");
				CLobbyManager.THIS.IOkPanel.Message = Localization.Get("HeartisalreadyFULL");
				
				CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				
				CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);
				CLobbyManager.THIS.RefreshShowPanel();
				yield break;
			}
			
			// 다이아가 충분하지 않을 경우 체크
			if(CUserInfo.Instance.Diamond < CConfigEx.ConfigInfo.Heart_Price)
			{
				// 다이아 구입창 호출
				CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
				// This exit leaves the alarm panel open and does not call RefreshShowPanel.
				yield break;
			}
			else
			{
				
				CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
				CLobbyManager.THIS.ShowLoadingProgress(true);				
				
				yield return StartCoroutine(CServerManager.Instance.CoPurchaseHeart());
				CLobbyManager.THIS.ShowLoadingProgress(false);
				
				// The result panel opens on both outcomes; PanelOption tells it which one
				// happened, and user info is refreshed only on success.
				if(CServerManager.Instance.PurchaseHeartResult)
				{
					CLobbyManager.THIS.IResultAddHeartPanel.PanelOption = true;
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultAddHeartPanel.gameObject, true, false);
					CLobbyManager.THIS.UpdateUserInfo();
				}
				else
				{
					CLobbyManager.THIS.IResultAddHeartPanel.PanelOption = false;
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IResultAddHeartPanel.gameObject, true, false);
				}
				
				// This panel is closed only after the result panel has been requested.
				CLobbyManager.THIS.ReqShowPanel(gameObject, false, true);			
			}
		}
		CLobbyManager.THIS.RefreshShowPanel();
	}

	public void OnGetFromFriendsButton()
	{
		// Does nothing when the friend manager is not connected and prepared.
		if(CFriendManager.IsConnectedAndPrepared)
		{
			CLobbyManager.THIS.IRequestHeartPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IRequestHeartPanel.gameObject, true, false);
		}
	}
	
	public long HeartWaitingTime
	{
		set
		{
			m_lHeartWaitingTime = value;
			
			// Example: 125 seconds gives 2 minutes and 5 seconds, shown as "02 : 05"; 6000 seconds
			// gives "100 : 00", because D2 only pads to a minimum of two digits.
			long lMin = m_lHeartWaitingTime / 60;
			long lSec = m_lHeartWaitingTime % 60;
			
			m_lbTime.text = lMin.ToString("D2") + " : " + lSec.ToString("D2");
		}
		get
		{
			return m_lHeartWaitingTime;
		}
	}
	
}
