using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One floor of the lobby tower with its level doors, pots, chest and the ladder up. A tap on the
/// floor walks the hero there; a tap on the door of a level the player has reached opens it.
/// </summary>
public class CLobbyFloor : MonoBehaviour
{
	Camera m_UICamera;

	int m_iFloorNo;
	bool m_bIsOpen;
	CFloorLadder m_FloorLadder;
	List<CFloorInfo> m_lstFloorInfo = new List<CFloorInfo>();

	/// <summary>
	/// Height the hero stands at above the floor's origin; m_fPosY is that height on the board.
	/// </summary>
	public float m_fOffsetY = 40.0f;
	[HideInInspector]
	public float m_fPosY;

	public int FloorNo
	{
		get { return m_iFloorNo; }
	}

	public bool IsOpen
	{
		get { return m_bIsOpen; }
	}

	public CFloorLadder FloorLadder
	{
		get { return m_FloorLadder; }
	}

	void Awake()
	{
		m_UICamera = GameObject.Find("UI Root").transform.FindChild("UICamera").GetComponent<Camera>();
	}

	/// <summary>
	/// A floor is open once the player may play its first level; closed floors stay under cloud.
	/// </summary>
	static bool IsReached(CLobbyData.CFloor floor)
	{
		return floor.levels[0].levelNo <= CUserInfo.Instance.LastCompleteLevelNo + 1;
	}

	/// <summary>
	/// upper is the floor above, or null for the top floor, which has no ladder.
	/// </summary>
	public void Init(CLobbyData.CFloor floor, CLobbyData.CFloor upper)
	{
		CLobbyManager lm = CLobbyManager.THIS;

		m_iFloorNo = floor.floorNo;
		m_bIsOpen = IsReached(floor);
		gameObject.name = "Floor" + m_iFloorNo;
		transform.localPosition = new Vector3(0.0f, floor.posY, 0.0f);
		m_fPosY = floor.posY + m_fOffsetY;

		transform.FindChild("Cloud").gameObject.SetActive(!m_bIsOpen);

		if(null != upper)
		{
			m_FloorLadder = transform.FindChild("Ladder").GetComponent<CFloorLadder>();
			m_FloorLadder.transform.localPosition = new Vector3(floor.ladderX, 0.0f, 0.0f);
			m_FloorLadder.IsOpen = IsReached(upper);
		}

		for(int i = 0; i < floor.levels.Count; i++)
		{
			GameObject go = NGUITools.AddChild(gameObject, lm.m_FloorLevel);
			go.name = "Level" + floor.levels[i].levelNo;
			go.transform.localPosition = new Vector3(floor.levels[i].x, 0.0f, 0.0f);
			go.transform.FindChild("Label").GetComponent<UILabel>().text = floor.levels[i].levelNo.ToString();

			CFloorInfo info = go.GetComponent<CFloorInfo>();
			info.LevelNo = floor.levels[i].levelNo;
			info.m_CLobbyFloor = this;
			m_lstFloorInfo.Add(info);
		}

		// Broken pots stay broken for the session: CAdvManager keeps their bonus info.
		for(int i = 0; i < floor.pots.Count; i++)
		{
			CBonusInfo bonus = floor.pots[i];
			if(!CAdvManager.m_mapBonusInfo.ContainsKey(bonus.iID))
			{
				bonus.iFloorNo = m_iFloorNo;
				CAdvManager.m_mapBonusInfo.Add(bonus.iID, bonus);
			}
			if(CAdvManager.m_mapBonusInfo[bonus.iID].bUsed)
				continue;

			GameObject go = NGUITools.AddChild(gameObject, lm.m_LobbyPot);
			go.name = "Pot" + bonus.iID;
			go.transform.localPosition = new Vector3(bonus.iX, bonus.iY, 0.0f);

			CLobbyPot pot = go.GetComponent<CLobbyPot>();
			pot.Id = bonus.iID;
			pot.LobbyFloor = this;
		}

		// Chests up to the last rewarded floor have been opened already.
		if(0 < floor.chestItemId && m_iFloorNo > CUserInfo.Instance.RewardFloorNo_Update)
		{
			GameObject go = NGUITools.AddChild(gameObject, lm.m_LobbyTreasureBox);
			go.name = "TreasureBox" + m_iFloorNo;
			go.transform.localPosition = new Vector3(floor.chestX, 0.0f, 0.0f);

			CLobbyTreasureBox box = go.GetComponent<CLobbyTreasureBox>();
			box.ItemId = floor.chestItemId;
			box.LobbyFloor = this;
		}
	}

	/// <summary>
	/// Tap on the floor (NGUI): the hero walks to the tapped spot. Within 60 of a door it stops at
	/// the door, and if that level is reached the level panel opens on arrival.
	/// </summary>
	void OnClick()
	{
		if(!m_bIsOpen)
		{
			CLobbyManager.THIS.OnTouchClosed();
			return;
		}

		// The floor sits at x 0 on the board, so its local x is the board's x.
		Vector3 posTap = transform.InverseTransformPoint(m_UICamera.ScreenToWorldPoint(Input.mousePosition));
		Vector3 vecTarget = new Vector3(posTap.x, m_fPosY, 0.0f);
		int iAct = 0;

		for(int i = 0; i < m_lstFloorInfo.Count; i++)
		{
			float fDoorX = m_lstFloorInfo[i].transform.localPosition.x;
			if(60.0f < Mathf.Abs(fDoorX - posTap.x))
				continue;

			vecTarget.x = fDoorX;
			if(m_lstFloorInfo[i].LevelNo <= CUserInfo.Instance.LastCompleteLevelNo + 1)
			{
				CUserInfo.Instance.LevelNo = m_lstFloorInfo[i].LevelNo;
				iAct = 1;
			}
			break;
		}

		CLobbyManager.THIS.m_CHeroPointer.MoveTo(vecTarget);
		CLobbyManager.THIS.m_CHero.MoveTo(this, vecTarget, iAct);
	}
}
