/*
 * Runs a treasure box on a lobby floor. A click pulses the box and records it as the selected box,
 * and on an open floor it walks the hero to a point 120 units beside it. A later touch first
 * checks the 60-item bag limit and then lets the box open once. Opening makes it shine and rise,
 * shows the open-treasure panel with a rank 1 item, appends that item to the inventory, logs the
 * reward and the floor, hides the box and finally closes the panel. LobbyFloor and ItemId must be
 * set before use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CLobbyTreasureBox : MonoBehaviour
{
	private CLobbyFloor m_CLobbyFloor;

	Transform m_BackShine;
	Transform m_CloseBox;

	/// <summary>
	/// Item id granted on opening; it is set through ItemId.
	/// </summary>
	int m_iItemId;

	/// <summary>
	/// Latched by the first accepted touch, so the box opens only once.
	/// </summary>
	bool m_bTouched;

	public CLobbyFloor LobbyFloor
	{
		set
		{
			m_CLobbyFloor = value;
		}
	}

	public int ItemId
	{
		set
		{
			m_iItemId = value;
		}
	}	
	
	void Awake()
	{
		m_CloseBox = transform.FindChild("CloseBox");
		m_BackShine = transform.FindChild("BackShine");
	}

	void OnEnable()
	{
		// The shine is hidden each time the box is enabled; CoTouch turns it on.
		m_BackShine.gameObject.SetActive(false);
	}

	public void OnClick()
	{
		StartCoroutine(CoClick());
		
		if(!m_CLobbyFloor.IsOpen)
		{
			CLobbyManager.THIS.OnTouchClosed();
			return;
		}

		ReqMoveTo();
	}

	public void ReqMoveTo()
	{
		Vector3 vecTarget = Vector3.zero;

		// Same side rule as for pots, with a 120 offset: x=300 gives 180 and x=-50 gives 70.
		if(0 < transform.localPosition.x)
		{
			vecTarget.x = transform.localPosition.x - 120;
		}
		else
		{
			vecTarget.x = transform.localPosition.x + 120;
		}

		vecTarget.y = m_CLobbyFloor.transform.localPosition.y + m_CLobbyFloor.m_fOffsetY;
		
		CLobbyManager.THIS.m_CHeroPointer.MoveTo(vecTarget);
		CLobbyManager.THIS.m_CHero.MoveTo(m_CLobbyFloor, vecTarget, 2);
	}

	IEnumerator CoClick()
	{
		CLobbyManager.THIS.SelectedTreasureBox = this;

		Vector3 vecScaleBig = new Vector3(1.05f, 1.05f, 1.05f);
		Vector3 vecScale = new Vector3(1.0f, 1.0f, 1.0f);

		for(int i=0; i<2; i++)
		{
			LeanTween.scale(gameObject, vecScaleBig, 0.1f);
			yield return new WaitForSeconds(0.1f);
			LeanTween.scale(gameObject, vecScale, 0.1f);
			yield return new WaitForSeconds(0.1f); 
		}
	}

	IEnumerator CoTouch()
	{
		yield return new WaitForSeconds(0.2f);
		m_BackShine.gameObject.SetActive(true);
		CLobbyManager.THIS.PlaySound_TreasureBoxFind();

		float fPos = transform.localPosition.y;
		// Lifts 16 units over 0.7 s. The item work below starts 0.3 s in, while the lift is still
		// running.
		LeanTween.moveLocalY(gameObject, fPos + 16, 0.7f).setEase(LeanTweenType.easeInOutSine);
		yield return new WaitForSeconds(0.3f);

		
		// 아이템 획득
		CUserItem Item = new CUserItem();
		Item.itemId = m_iItemId;
		Item.itemRank = 1;

		// 상자 열기 창 활성화
		CLobbyManager.THIS.IOpenTreasurePanel.OnShow = true;
		CLobbyManager.THIS.IOpenTreasurePanel.SetItem = Item;
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IOpenTreasurePanel.gameObject, true);

		// Continue is pressed on the panel automatically after 0.7 s.
		yield return new WaitForSeconds(0.7f);
		CLobbyManager.THIS.IOpenTreasurePanel.OnContinueButton();

		CUserItem userItem = new CUserItem();
		// The new entry's index equals the list length before Add, so it matches its position in
		// the list.
		userItem.itemIndex = CInventory.Instance.m_UserItemData.Data.Count;
		userItem.itemId = Item.itemId;
		userItem.itemRank = Item.itemRank;
		
		CInventory.Instance.m_UserItemData.Data.Add(userItem);
		CAdvManager.m_RewardList.Add("item:" + Item.itemId.ToString());
		// Records the floor on which this reward was taken.
		CUserInfo.Instance.RewardFloorNo_Update = m_CLobbyFloor.FloorNo;
		
		// 폐기
		m_CloseBox.gameObject.SetActive(false);
		m_BackShine.gameObject.SetActive(false);

		// The panel closes 4.3 s after the touch (0.2 + 0.3 + 0.7 + 3.1).
		yield return new WaitForSeconds(3.1f);
		
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IOpenTreasurePanel.gameObject, false, true);
	}

	public void OnTouch()
	{
		// The bag check comes before the touch latch. A full bag therefore shows the notice on
		// every touch, and the box can still be opened once space is freed.
		if(60 <= CInventory.Instance.m_UserItemData.Data.Count )
		{
			// 가방이 가득 찼을 때
			CLobbyManager.THIS.IContinuePanel.Title = Localization.Get("BAGISFULL");
			CLobbyManager.THIS.IContinuePanel.Message = Localization.Get("BAGISFULL_TRYLATER");
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IContinuePanel.gameObject, true);
			return;
		}

		if(m_bTouched)
			return;
		m_bTouched = true;

		StartCoroutine(CoTouch());
	}

	IEnumerator CoAnimation()
    {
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
		StartCoroutine(CoAnimation());
    }
}
