/*
 * Shows the result of a completed level: level number, gold, score, coin bonus, an item-reward
 * message and up to three stars. Awake finds every label and star sprite by fixed child paths.
 * Refresh first hides the stars and the item message, then reads values from CGameManager and
 * CLevelManager and assigns them through property setters that update the labels. Assigning
 * SuccessStarCount starts the star animation coroutine, so Refresh has to run while the panel is
 * active. The three buttons pass a replay, next-level or lobby state to DoAfterLevelCompleteWork.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CLevelCompletePanel : MonoBehaviour {
	CGameManager m_gm;
	UILabel m_lbLevelNo;
	UILabel m_lbGoldCount;
	UILabel m_lbScoreCount;
	
	UI2DSprite[] m_spSuccessStar_On;
	UI2DSprite[] m_spSuccessStarSmall_On;

	UI2DSprite m_spCoinBonus;
	UILabel m_lbCoinBonus;
	
	GameObject m_objMessage1;
	GameObject m_objMessage2;
	UILabel m_lbItemCount;

	public CLevelTopFriendsPanel m_CLevelTopFriendsPanel;

	int m_iItemCount;
	int m_iSuccessStarCount;
	int m_iLevelNo;
	int m_iGoldCount;
	int m_iScoreCount;
	int m_iCoinBonusCount;

	/// <summary>
	/// A positive bonus shows the bonus sprite with a localized "BONUS +" label. Zero or a negative
	/// value hides it.
	/// </summary>
	public int CoinBonusCount {
		set {
			m_iCoinBonusCount = value;
			if(m_iCoinBonusCount > 0) {
				m_spCoinBonus.gameObject.SetActive(true);
				m_lbCoinBonus.text = Localization.Get("BONUS") + " +" + m_iCoinBonusCount.ToString("# ##0");
			} else {
				m_spCoinBonus.gameObject.SetActive(false);
			}
		}

		get {
			return m_iCoinBonusCount;
		}
	}

	/// <summary>
	/// A positive item count shows message1 with "+ n". Zero or less shows message2 instead.
	/// </summary>
	public int ItemCount {
		set {
			m_iItemCount = value;

			if(m_iItemCount > 0) {
				m_objMessage1.SetActive(true);
				m_objMessage2.SetActive(false);

				m_lbItemCount.text = "+ " + m_iItemCount.ToString();
			}
			else
			{
				m_objMessage2.SetActive(true);
				m_objMessage1.SetActive(false);
			}
		}

		get {
			return m_iItemCount;
		}
	}

	public int SuccessStarCount {
		set {
			m_iSuccessStarCount = value;
			StartCoroutine(CoShowSuccessStar(m_iSuccessStarCount));		
		}
		get {
			return m_iSuccessStarCount;
		}
	}

	public IEnumerator CoShowSuccessStar(int iCount) {
		// Counts outside 1 to 3 animate nothing, since both star arrays hold exactly three
		// sprites. Stars begin after 0.5 s and appear every 0.3 s, so with three stars the last
		// one starts at 1.1 s.
		if(iCount <= 3 && iCount > 0) {
			yield return new WaitForSeconds(0.5f);

			for(int i = 0; i < iCount; i++) {
				m_spSuccessStar_On[i].gameObject.SetActive(true);
				m_spSuccessStarSmall_On[i].gameObject.SetActive(true);

				Vector3 newScale = m_spSuccessStar_On[i].transform.localScale;
				// A zero-length tween snaps the star to double size. The next tween bounces it
				// back to its original scale over 0.3 s, the same as the wait that follows. The
				// sound index is 1-based.
				LeanTween.scale(m_spSuccessStar_On[i].gameObject, newScale * 2f, 0f);
				LeanTween.scale(m_spSuccessStar_On[i].gameObject, newScale, 0.3f).setEase(LeanTweenType.easeOutBounce);
				CBoardManager.THIS.PlaySound_StageStar(i + 1);
				yield return new WaitForSeconds(0.3f);
			}
		}
	}

	public int LevelNo {
		set {
			m_iLevelNo = value;
			m_lbLevelNo.text = m_iLevelNo.ToString();
		}
		get {
			return m_iLevelNo;
		}
	}

	public int GoldCount {
		set {
			m_iGoldCount = value;
			m_lbGoldCount.text = m_iGoldCount.ToString("# ##0") + "G";
		}
		get {
			return m_iGoldCount;
		}
	}

	public int ScoreCount {
		set {
			m_iScoreCount = value;
			m_lbScoreCount.text = m_iScoreCount.ToString("# ##0");
		}
		get {
			return m_iScoreCount;
		}
	}
	
	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();

		// Awake shows m_iLevelNo at first. Refresh later replaces it with m_LevelData.level.
		m_lbLevelNo = transform.FindChild("TitleBar").transform.FindChild("LevelNo").GetComponent<UILabel>();
		m_lbGoldCount = transform.FindChild("Messagearea").FindChild("GoldSprite").FindChild("score").GetComponent<UILabel>();
		m_lbScoreCount = transform.FindChild("Messagearea").FindChild("ScoreSprite").FindChild("score").GetComponent<UILabel>();

		m_objMessage1 = transform.FindChild("Kid").FindChild("SpeechBalloon").FindChild("message1").gameObject;
		m_objMessage2 = transform.FindChild("Kid").FindChild("SpeechBalloon").FindChild("message2").gameObject;
		// message1 starts hidden. The ItemCount setter later chooses between the two messages.
		m_objMessage1.SetActive(false);

		m_lbItemCount = m_objMessage1.transform.FindChild("item").FindChild("CountLabel").GetComponent<UILabel>();
	
		m_lbCoinBonus = transform.FindChild("Messagearea").FindChild("CoinBonusSprite").FindChild("title").GetComponent<UILabel>();
		m_spCoinBonus = transform.FindChild("Messagearea").FindChild("CoinBonusSprite").GetComponent<UI2DSprite>();

		m_spSuccessStar_On = new UI2DSprite[3];
		m_spSuccessStar_On[0] = transform.FindChild("ScoreBar").FindChild("Star1").FindChild("On").GetComponent<UI2DSprite>();
		m_spSuccessStar_On[1] = transform.FindChild("ScoreBar").FindChild("Star2").FindChild("On").GetComponent<UI2DSprite>();
		m_spSuccessStar_On[2] = transform.FindChild("ScoreBar").FindChild("Star3").FindChild("On").GetComponent<UI2DSprite>();

		m_spSuccessStarSmall_On = new UI2DSprite[3];
		m_spSuccessStarSmall_On[0] = transform.FindChild("Messagearea").FindChild("GoldSprite").FindChild("star1").FindChild("on").GetComponent<UI2DSprite>();
		m_spSuccessStarSmall_On[1] = transform.FindChild("Messagearea").FindChild("GoldSprite").FindChild("star2").FindChild("on").GetComponent<UI2DSprite>();
		m_spSuccessStarSmall_On[2] = transform.FindChild("Messagearea").FindChild("GoldSprite").FindChild("star3").FindChild("on").GetComponent<UI2DSprite>();

		LevelNo = CLevelManager.Instance.m_iLevelNo;

	}
	void OnEnable () {
	}

	public void Refresh() {
		// The stars are cleared before the null-data check, so stars from an earlier completion
		// never stay visible, even when Refresh returns early.
		m_objMessage1.SetActive(false);
		m_spSuccessStar_On[0].gameObject.SetActive(false);
		m_spSuccessStar_On[1].gameObject.SetActive(false);
		m_spSuccessStar_On[2].gameObject.SetActive(false);

		m_spSuccessStarSmall_On[0].gameObject.SetActive(false);
		m_spSuccessStarSmall_On[1].gameObject.SetActive(false);
		m_spSuccessStarSmall_On[2].gameObject.SetActive(false);

		if(CLevelManager.Instance.m_LevelData == null)
			return;

		LevelNo = CLevelManager.Instance.m_LevelData.level;
		ItemCount = m_gm.ItemCountLevel;
		GoldCount = m_gm.m_LevelCompleteInfo.gold;
		ScoreCount = m_gm.ScorePointLevel;
		CoinBonusCount = m_gm.m_LevelCompleteInfo.gold_ext;
		// This setter starts CoShowSuccessStar, which turns the stars on again one by one.
		SuccessStarCount = m_gm.m_CHudPanel.GetScoreTargetCount();

		// Friend rankings appear only when the login mode is Kakao and the friend manager reports
		// that it is connected and prepared.
		if(CUserInfo.Instance.LoginMode == CUserInfo.eLoginMode.Kakao && CFriendManager.IsConnectedAndPrepared == true) {
			m_CLevelTopFriendsPanel.gameObject.SetActive(true);
			m_CLevelTopFriendsPanel.Refresh(LevelNo);
		} else {
			m_CLevelTopFriendsPanel.gameObject.SetActive(false);
		}
    }

	public void OnReplay() {
		m_gm.DoAfterLevelCompleteWork(CConfigEx.eGameStauts.Level);
	}

	public void OnContinue()
	{
		// The next level is the open level number plus one, not the LevelNo shown on this panel.
		int iNextLevelNo = CLevelManager.Instance.m_iOpenLevelNo + 1;
		m_gm.DoAfterLevelCompleteWork(CConfigEx.eGameStauts.Lobby_NextLevel, iNextLevelNo);
	}

	public void OnCancel() {
		m_gm.DoAfterLevelCompleteWork(CConfigEx.eGameStauts.Lobby);
	}

	public void OnClickFacebookConnect() {
		StartCoroutine(CoOnClickFacebookConnect());
	}

	/// <summary>
	/// Waits one frame before rebuilding the panel through Refresh.
	/// </summary>
	IEnumerator CoOnClickFacebookConnect() {
		yield return null;
		Refresh();
	}

}
