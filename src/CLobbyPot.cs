/*
 * Drives a breakable pot in the lobby. A click pulses the pot and records it as the manager's
 * selected pot. On a closed floor the click is then reported to the manager; on an open floor the
 * hero and the pointer are sent to a spot beside the pot. When the pot is touched it swaps to its
 * broken sprite, marks its bonus entry used and pays out one of three rewards chosen by the ad
 * manager, and a coroutine then plays the matching sound and fades the broken pot away. LobbyFloor
 * must be set before any click, because both the open check and the walk height read it.
 */
using UnityEngine;
using System.Collections;

public class CLobbyPot : MonoBehaviour
{
	/// <summary>
	/// Floor this pot sits on; it supplies the open state and the walking height.
	/// </summary>
	CLobbyFloor m_CLobbyFloor;
	/// <summary>
	/// Key into CAdvManager.m_mapBonusInfo for this pot's bonus entry.
	/// </summary>
	public int Id;

	UI2DSprite m_spPot;
	UI2DSprite m_spBrokenPot;
	Transform m_PotShine;

	Transform m_aniCoin;
	Transform m_aniHeart;
	Transform m_aniTreasure;

	/// <summary>
	/// Set when a reward removal starts.
	/// </summary>
	bool m_bBroken;

	public CLobbyFloor LobbyFloor
	{
		set
		{
			m_CLobbyFloor = value;
		}
	}

	void Awake()
	{
		m_spPot = GetComponent<UI2DSprite>();
		m_PotShine = transform.FindChild("fxPotShine");
		m_spBrokenPot = transform.FindChild("BrokenPot").GetComponent<UI2DSprite>();

		m_aniCoin = transform.FindChild("BrokenPot").FindChild("aniCoin");
		m_aniHeart = transform.FindChild("BrokenPot").FindChild("aniHeart");
		m_aniTreasure = transform.FindChild("BrokenPot").FindChild("aniTreasure");
	}

	void OnClick()
	{
		Debug.Log("CLobbyPot : OnClick");
		StartCoroutine(CoClickPot());

		// StartCoroutine runs CoClickPot up to its first yield, so SelectedPot is already set
		// here, even when the floor turns out to be closed.
		if(!m_CLobbyFloor.IsOpen)
		{
			CLobbyManager.THIS.OnTouchClosed();
			return;
		}

		ReqMoveToPot();
	}

	void ReqMoveToPot()
	{
		Vector3 vecTarget = Vector3.zero;

		// The hero stops 80 units short, on the side nearer the centre. A pot at x=200 gives 120,
		// one at x=-150 gives -70, and x=0 takes the else branch and gives 80.
		if(0 < transform.localPosition.x)
		{
			vecTarget.x = transform.localPosition.x - 80;
		}
		else
		{
			vecTarget.x = transform.localPosition.x + 80;
		}

		// The height comes from the floor's y plus its walking offset, not from the pot's own y.
		vecTarget.y = m_CLobbyFloor.transform.localPosition.y + m_CLobbyFloor.m_fOffsetY;

		CLobbyManager.THIS.m_CHeroPointer.MoveTo(vecTarget);
		// Act 2: on arrival the hero touches the selected pot (CLobbyManager.ReqOnTouch).
		CLobbyManager.THIS.m_CHero.MoveTo(m_CLobbyFloor, vecTarget, 2);
	}

	IEnumerator CoClickPot()
	{
		CLobbyManager.THIS.SelectedPot = this;
		
		Vector3 vecScaleBig = new Vector3(1.2f, 1.2f, 1.2f);
		Vector3 vecScale = new Vector3(1.0f, 1.0f, 1.0f);

		// Two pulses to 1.2 scale and back, 0.4 seconds in all.
		for(int i=0; i<2; i++)
		{
			LeanTween.scale(gameObject, vecScaleBig, 0.1f);
			yield return new WaitForSeconds(0.1f);
			LeanTween.scale(gameObject, vecScale, 0.1f);
			yield return new WaitForSeconds(0.1f); 
		}
	}


	public void OnTouchPot()
	{
		m_spPot.enabled = false;
		m_PotShine.gameObject.SetActive(false);
		m_spBrokenPot.gameObject.SetActive(true);

		CBonusInfo vCBonusInfo;
		// A pot with no bonus entry still breaks and pays out; only the used flag is skipped.
		if(CAdvManager.m_mapBonusInfo.TryGetValue(Id, out vCBonusInfo))
		{
			vCBonusInfo.bUsed = true;
		}

		CLobbyManager.THIS.PlaySound_PotBroken();

		int vBonusItemType = CAdvManager.Instance.GetRewardType();

		// A value other than 0, 1 or 2 leaves the broken sprite showing, with no reward and no
		// removal.
		switch(vBonusItemType)
		{
		case 0:
			m_aniCoin.gameObject.SetActive(true);
			CUserInfo.Instance.Gold += 10;
			CLobbyManager.THIS.UpdateUserInfo();
			CAdvManager.m_RewardList.Add("Pot");

			StartCoroutine(CoRemoveBrokenPot(vBonusItemType));
			break;
		case 1:
			m_aniHeart.gameObject.SetActive(true);
			CAdvManager.m_RewardList.Add("Heart");
			StartCoroutine(CoRemoveBrokenPot(vBonusItemType));
			break;
		case 2:
			m_aniTreasure.gameObject.SetActive(true);
			// Takes the default type 2, which plays the coin-bundle sound.
			StartCoroutine(CoRemoveBrokenPot());
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IFindTreasurePanel.gameObject, true);
			break;
		}
	}
	
	IEnumerator CoPotAnimation()
	{
		if(m_bBroken)
			yield return null;

		Vector3 vecScaleBig = new Vector3(1.1f, 1.1f, 1.1f);
		Vector3 vecScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		LeanTween.scale(gameObject, vecScaleBig, 0.2f);
		yield return new WaitForSeconds(0.2f);
		LeanTween.scale(gameObject, vecScale, 0.2f);
		yield return new WaitForSeconds(0.2f); 

		LeanTween.scale(gameObject, vecScaleBig, 0.2f);
		yield return new WaitForSeconds(0.2f);
		LeanTween.scale(gameObject, vecScale, 0.2f);
			
		yield return new WaitForSeconds(3.0f);
		StartCoroutine(CoPotAnimation());
	}

	IEnumerator CoRemoveBrokenPot(int iType = 2)
	{
		m_bBroken = true;

		// The pickup sound comes 0.3 s after the break.
		yield return new WaitForSeconds(0.3f);
		if(0 == iType)
		{
			CLobbyManager.THIS.PlaySound_TakeCoin();
		}
		else if(1 == iType)
		{
			CLobbyManager.THIS.PlaySound_TakeHeart();
		}
		else if(2 == iType)
		{
			CLobbyManager.THIS.PlaySound_CoinBundle();
		}

		yield return new WaitForSeconds(0.6f);
		// The broken pot dims to alpha 150 of 255 at 0.9 s and is hidden at 1.6 s.
		m_spBrokenPot.color = new Color32((byte)255, (byte)255, (byte)255, (byte)150);
		yield return new WaitForSeconds(0.7f);
		m_spBrokenPot.gameObject.SetActive(false);
	}
}
