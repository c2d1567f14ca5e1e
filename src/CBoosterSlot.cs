/*
 * Shows how many of one booster the player owns, lets a slot with stock be toggled as selected,
 * and copies that selection into a matching inventory bonus flag. Start reads the count from the
 * inventory, and both property setters call UpdateSlot, which swaps the base sprite and shows
 * either the count, the selected marker or the add button. Clicking an empty slot opens the
 * booster market panel instead of toggling.
 */
using UnityEngine;

public class CBoosterSlot : MonoBehaviour {

	public CBoardManager.eItemId	BoosterId;
	public bool		m_bSelected = false;

	public bool Selected
	{
		set { m_bSelected = value; UpdateSlot(); }
		get { return m_bSelected; }
	}

	int			m_iHasCount = 0;
	public int	HasCount
	{
		// Negative counts are clamped to 0, so they land in UpdateSlot's empty-slot branch and
		// show the add button.
		set { m_iHasCount = value; if(m_iHasCount < 0) m_iHasCount = 0; UpdateSlot(); }
		get { return m_iHasCount; }
	}

	UI2DSprite m_spSlotBase;
	Transform	m_HasCount;
	UILabel		m_lbHasCount;
	Transform	m_AddButton;
	Transform	m_Selected;

	/// <summary>
	/// UpdateSlot uses the children found here, so it fails if a setter runs before Awake or a
	/// child named number, Label, AddButton or Selected is missing.
	/// </summary>
	void Awake()
	{
		m_spSlotBase = GetComponent<UI2DSprite>();

		m_HasCount = transform.FindChild("number");
		m_lbHasCount = m_HasCount.FindChild("Label").GetComponent<UILabel>();
		m_AddButton = transform.FindChild("AddButton");
		m_Selected = transform.FindChild("Selected");
	}

	void Start()
	{
		LoadSlotInfo();
	}

	public void LoadSlotInfo()
	{
		CBoosterItem boosterItem;

		boosterItem = CInventory.Instance.GetBoosterItem(BoosterId);
		if(boosterItem != null)
		{
			HasCount = boosterItem.piece;
		}
		else
		{
			HasCount = 0;
		}
	}

	void UpdateSlot()
	{
		if(m_iHasCount == 0)
		{
			m_HasCount.gameObject.SetActive(false);
			m_AddButton.gameObject.SetActive(true);
			m_Selected.gameObject.SetActive(false);
			m_spSlotBase.sprite2D = CLobbyManager.THIS.spBoosterSlotNormal;
		}
		else
		{
			m_AddButton.gameObject.SetActive(false);
			if(Selected)
			{
				m_spSlotBase.sprite2D = CLobbyManager.THIS.spBoosterSlotSelected;
				m_HasCount.gameObject.SetActive(false);
				m_Selected.gameObject.SetActive(true);
			}
			else
			{
				m_spSlotBase.sprite2D = CLobbyManager.THIS.spBoosterSlotNormal;
				m_HasCount.gameObject.SetActive(true);
				m_Selected.gameObject.SetActive(false);

				m_lbHasCount.text = m_iHasCount.ToString();
			}

			// Each listed booster id drives one inventory flag; any other id leaves every flag
			// untouched.
			switch(BoosterId)
			{
				case CBoardManager.eItemId.eBoosterTime:
					CInventory.Instance.HasBonusTime = Selected;
					break;
				case CBoardManager.eItemId.eBoosterMove:
					CInventory.Instance.HasBonusMoves = Selected;
					break;
				case CBoardManager.eItemId.eBoosterScore:
					CInventory.Instance.HasBonusScore = Selected;
					break;
				case CBoardManager.eItemId.eBoosterMana:
					CInventory.Instance.HasBonusMana = Selected;
					break;
				case CBoardManager.eItemId.eBoosterRandom:
					CInventory.Instance.HasBonusRandomItem = Selected;
					break;
			}

		}
	}

	void OnClick()
	{
		if(m_iHasCount == 0)
		{
			UpdateSlot();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IBoosterMarketPanel.gameObject, true, false);
		}
		else
		{
			// Goes through the property so the visuals and the inventory flag are refreshed
			// together.
			Selected = !Selected;
		}
		
		CLobbyManager.THIS.IOpenLevelPanel.ShowBoosterMessage(BoosterId);
	}
}
