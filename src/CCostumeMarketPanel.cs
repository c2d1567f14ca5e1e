/*
 * Drives the costume market screen: three tabbed grids of costume slots, a hero preview shown from
 * the front or back, and an info area whose buy button, equip button or in-use marker follows the
 * selected costume. Awake caches child objects by path, Initialize builds one slot per costume
 * from CCostumeManager data into m_mapCostumeSlot, and later code finds slots there by costume id.
 * Slots report clicks to OnCostumeSelected, which previews the costume on the hero and moves the
 * selection marker. Buying and equipping go through CLobbyManager and the server, then Refresh
 * rebuilds slot flags, hero sprites and the info area from the manager's current character
 * costume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCostumeMarketPanel : MonoBehaviour
{
	private UIScrollView m_ScrollView;
	private UIScrollBar m_ScrollBar;
	private UIGrid m_GridHead;
	private UIGrid m_GridBody;
	private UIGrid m_GridBag;

	/// <summary>
	/// Indexed by tab as Awake fills them: 0 head, 1 body, 2 bag, matching the values
	/// SelectTabButton accepts.
	/// </summary>
	private UI2DSprite[] m_spTabIcon;
	private GameObject[] m_objTab_On;
	private GameObject[] m_objTab_Off;

	private GameObject m_HeroFront;
	private GameObject m_HeroBack;
	private UI2DSprite m_spFrontButton;
	private UI2DSprite m_spBackButton;

	private UILabel m_lbItemName;
	private UILabel m_lbItemText;
	private GameObject m_goInUse;
	private GameObject m_goBuyButton;
	private GameObject m_goEquipButton;

	private UI2DSprite m_HeroFront_Head;
	private UI2DSprite m_HeroFront_Body;
	private UI2DSprite m_HeroFront_Bag;
	private UI2DSprite m_HeroBack_Head;
	private UI2DSprite m_HeroBack_Body;
	private UI2DSprite m_HeroBack_Bag;

	/// <summary>
	/// Initial value only; Awake assigns HeroFrontView again so the views and button colors match
	/// it.
	/// </summary>
	private bool m_bHeroFrontView = true;
	/// <summary>
	/// Costume shown in the info area; buy and equip both act on it.
	/// </summary>
	private CCostumeInfo m_SelectCostumeInfo;

	/// <summary>
	/// Every slot of all three grids keyed by costume id, filled once in Initialize; ids must be
	/// unique across categories because Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<int, CCostumeSlot> m_mapCostumeSlot;

	private int iItemStatus;		// 0:buy, 1:equip, 2:inuse
	/// <summary>
	/// Write-only: stores the costume, fills the name and description from localization keys built
	/// from its id (id 1003 gives costume1003_n and costume1003_i), marks its slot selected and
	/// sets the status from the slot's flags. A null value is stored but leaves labels and status
	/// untouched; an id with no slot updates only the labels. Unselecting the previous slot is left
	/// to the caller.
	/// </summary>
	public CCostumeInfo SelectCostumeInfo
	{
		set
		{
			m_SelectCostumeInfo = value;

			if (m_SelectCostumeInfo == null)
				return;

			// Item name
			m_lbItemName.text	= Localization.Get(string.Format("costume{0}_n", m_SelectCostumeInfo.id));

			// Item text
			m_lbItemText.text	= Localization.Get(string.Format("costume{0}_i", m_SelectCostumeInfo.id));

			// Status
			CCostumeSlot slot;
			if (m_mapCostumeSlot.TryGetValue(m_SelectCostumeInfo.id, out slot))
			{
				slot.SlotSelected = true;
				// InUse is tested first because a worn slot also has Has set, so a worn item
				// yields 2 rather than 1.
				if (slot.InUse)
					ItemStatus = 2; // in used
				else if (slot.Has)
					ItemStatus = 1; // equip
				else
					ItemStatus = 0; // buy
			}
		}
	}

	/// <summary>
	/// Shows exactly one of the in-use marker, equip button and buy button for 0, 1 or 2; any other
	/// value is stored but leaves all three as they were.
	/// </summary>
	public int ItemStatus
	{
		get
		{
			return iItemStatus;
		}
		set
		{
			iItemStatus = value;
			switch (iItemStatus)
			{
				case 0:
					m_goInUse.SetActive(false);
					m_goEquipButton.SetActive(false);
					m_goBuyButton.SetActive(true);
					break;
				case 1:
					m_goInUse.SetActive(false);
					m_goEquipButton.SetActive(true);
					m_goBuyButton.SetActive(false);
					break;
				case 2:
					m_goInUse.SetActive(true);
					m_goEquipButton.SetActive(false);
					m_goBuyButton.SetActive(false);
					break;
				default: break;
			}
		}
	}
	/// <summary>
	/// Id of the costume whose slot carries the selection marker; OnCostumeSelected compares
	/// against it to ignore repeat clicks and uses it to unselect the previous slot.
	/// </summary>
	public int SelectCostumeItemId;

	private int iSelectTabButton;
	/// <summary>
	/// Switching tabs clears the old selection marker, scrolls back to the start, highlights the
	/// chosen tab, shows only its grid, then selects the costume the character wears in that
	/// category. Out-of-range input falls back to the head tab, e.g. 5 becomes 0.
	/// </summary>
	public int SelectTabButton
	{
		get 
		{
			return iSelectTabButton;
		}
		set
		{
			CCostumeSlot slot;
			if (m_mapCostumeSlot.TryGetValue(SelectCostumeItemId, out slot))
				slot.SlotSelected = false;

			// Scroll bar goes back to 0 so the newly shown grid starts from the beginning of its
			// scroll range.
			m_ScrollBar.value = 0.0f;

			iSelectTabButton = value;
			if (iSelectTabButton < 0 || iSelectTabButton > 2)
				iSelectTabButton = 0;

			// The active tab icon is fully opaque; the other two are dimmed to alpha 110 of 255.
			for (int i = 0; i < 3; i++)
			{
				if (i == iSelectTabButton)
				{
					m_objTab_On[i].SetActive(true);
					m_objTab_Off[i].SetActive(false);
					m_spTabIcon[i].color = new Color32(255, 255, 255, 255);
				}
				else
				{
					m_objTab_On[i].SetActive(false);
					m_objTab_Off[i].SetActive(true);
					m_spTabIcon[i].color = new Color32(255, 255, 255, 110);
				}
			}

			int iInUsed = 0;
			switch (iSelectTabButton)
			{
				case 0:
					// The activeSelf checks skip SetActive when a grid is already in the wanted
					// state.
					if (!m_GridHead.gameObject.activeSelf)
						m_GridHead.gameObject.SetActive(true);
					if (m_GridBody.gameObject.activeSelf)
						m_GridBody.gameObject.SetActive(false);
					if (m_GridBag.gameObject.activeSelf)
						m_GridBag.gameObject.SetActive(false);
					iInUsed = CCostumeManager.Instance.m_CharacterCostume.Head.inUsed;
					break;
				case 1:
					if (!m_GridBody.gameObject.activeSelf)
						m_GridBody.gameObject.SetActive(true);
					if (m_GridHead.gameObject.activeSelf)
						m_GridHead.gameObject.SetActive(false);
					if (m_GridBag.gameObject.activeSelf)
						m_GridBag.gameObject.SetActive(false);
					iInUsed = CCostumeManager.Instance.m_CharacterCostume.Body.inUsed;
					break;
				case 2:
					if (m_GridHead.gameObject.activeSelf)
						m_GridHead.gameObject.SetActive(false);
					if (m_GridBody.gameObject.activeSelf)
						m_GridBody.gameObject.SetActive(false);
					if (!m_GridBag.gameObject.activeSelf)
						m_GridBag.gameObject.SetActive(true);
					iInUsed = CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed;
					break;
			}

			// Puts the worn sprites back on the hero, undoing any preview from OnCostumeSelected,
			// and re-marks worn slots as selected.
			RefreshHero();

			CCostumeInfo costumeInfo;
			// If the worn id has no costume info, the info area keeps its previous costume and
			// SelectCostumeItemId stays unchanged.
			if (CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(iInUsed, out costumeInfo))
			{
				SelectCostumeInfo = costumeInfo;
				SelectCostumeItemId = costumeInfo.id;
			}
		}
	}

	/// <summary>
	/// Shows one hero view and brings its button to full alpha while the other button drops to
	/// alpha 120.
	/// </summary>
	public bool HeroFrontView
	{
		get
		{
			return m_bHeroFrontView;
		}
		set
		{
			m_bHeroFrontView = value;
			if (m_bHeroFrontView)
			{
				m_HeroBack.SetActive(false);
				m_HeroFront.SetActive(true);
				m_spBackButton.color = new Color32(255, 255, 255, 120);
				m_spFrontButton.color = new Color32(255, 255, 255, 255);
			}
			else
			{
				m_HeroFront.SetActive(false);
				m_HeroBack.SetActive(true);
				m_spBackButton.color = new Color32(255, 255, 255, 255);
				m_spFrontButton.color = new Color32(255, 255, 255, 120);
			}
		}
	}

	void Awake()
	{
		m_spTabIcon = new UI2DSprite[3];
		m_objTab_On = new GameObject[3];
		m_objTab_Off = new GameObject[3];

		// The FindChild paths must match the prefab hierarchy; a missing child returns null and
		// the following GetComponent or gameObject access throws.
		m_ScrollView = transform.FindChild("Scroll View").GetComponent<UIScrollView>();

		m_ScrollBar = transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>();

		m_GridHead = m_ScrollView.transform.FindChild("Grid_Head").GetComponent<UIGrid>();
		m_GridBody = m_ScrollView.transform.FindChild("Grid_Body").GetComponent<UIGrid>();
		m_GridBag = m_ScrollView.transform.FindChild("Grid_Bag").GetComponent<UIGrid>();
		
		m_spTabIcon[0] = transform.FindChild("HeadButton").GetComponent<UI2DSprite>();
		m_spTabIcon[1] = transform.FindChild("BodyButton").GetComponent<UI2DSprite>();
		m_spTabIcon[2] = transform.FindChild("BagButton").GetComponent<UI2DSprite>();

		m_objTab_Off[0] = transform.FindChild("headtab_off").gameObject;
		m_objTab_Off[1] = transform.FindChild("bodytab_off").gameObject;
		m_objTab_Off[2] = transform.FindChild("bagtab_off").gameObject;
		m_objTab_On[0] = transform.FindChild("headtab_on").gameObject;
		m_objTab_On[1] = transform.FindChild("bodytab_on").gameObject;
		m_objTab_On[2] = transform.FindChild("bagtab_on").gameObject;

		m_HeroFront = transform.FindChild("Hero_Front").gameObject;
		m_HeroBack = transform.FindChild("Hero_Back").gameObject;
		m_HeroFront_Head = m_HeroFront.transform.FindChild("Head").GetComponent<UI2DSprite>();
		m_HeroFront_Body = m_HeroFront.transform.FindChild("Body").GetComponent<UI2DSprite>();
		m_HeroFront_Bag = m_HeroFront.transform.FindChild("Bag").GetComponent<UI2DSprite>();
		m_HeroBack_Head = m_HeroBack.transform.FindChild("Head").GetComponent<UI2DSprite>();
		m_HeroBack_Body = m_HeroBack.transform.FindChild("Body").GetComponent<UI2DSprite>();
		m_HeroBack_Bag = m_HeroBack.transform.FindChild("Bag").GetComponent<UI2DSprite>();

		m_spFrontButton = transform.FindChild("FrontButton").GetComponent<UI2DSprite>();
		m_spBackButton = transform.FindChild("BackButton").GetComponent<UI2DSprite>();

		m_lbItemName = transform.FindChild("InfoArea").FindChild("ItemName").GetComponent<UILabel>();
		m_lbItemText = transform.FindChild("InfoArea").FindChild("ItemText").GetComponent<UILabel>();
		m_goInUse = transform.FindChild("InfoArea").FindChild("ItemStatus").FindChild("InUse").gameObject;
		m_goBuyButton = transform.FindChild("InfoArea").FindChild("ItemStatus").FindChild("BuyButton").gameObject;
		m_goEquipButton = transform.FindChild("InfoArea").FindChild("ItemStatus").FindChild("EquipButton").gameObject;

		// Initialize must run before SelectTabButton, whose setter reads m_mapCostumeSlot.
		Initialize();

		HeroFrontView = true;
		SelectTabButton = 0;
	}

	private bool m_bInitialized = false;
	/// <summary>
	/// Builds the slot grids once; the flag turns later calls into no-ops so slots are not created
	/// twice. Each slot gets this panel as m_Owner so its click reaches OnCostumeSelected, plus an
	/// item-image offset and its costume info, then is registered by id. Finally the worn head
	/// costume is put in the info area.
	/// </summary>
	public void Initialize()
	{
		if (m_bInitialized)
			return;

		m_bInitialized = true;

		m_mapCostumeSlot = new Dictionary<int, CCostumeSlot>();

		for (int i = 0; i < CCostumeManager.Instance.m_CostumeData.Head.Count; i++)
		{
			GameObject goSlot = NGUITools.AddChild(m_GridHead.gameObject, CLobbyManager.THIS.m_CostumeSlot);
			if (null != goSlot)
			{
				CCostumeSlot costumeSlot = goSlot.gameObject.GetComponent<CCostumeSlot>();
				costumeSlot.m_Owner = gameObject;
				// Head items sit at local y 4 inside the slot, body and bag items at 8, through
				// CostumeOffset.
				costumeSlot.CostumeOffset = 4.0f;
				costumeSlot.CostumeInfo = CCostumeManager.Instance.m_CostumeData.Head[i];
				m_mapCostumeSlot.Add(costumeSlot.CostumeInfo.id, costumeSlot);
			}

			// Reposition runs after every added slot, laying the grid out again each pass.
			m_GridHead.Reposition();
		}

		for (int i = 0; i < CCostumeManager.Instance.m_CostumeData.Body.Count; i++)
		{
			GameObject goSlot = NGUITools.AddChild(m_GridBody.gameObject, CLobbyManager.THIS.m_CostumeSlot);
			if (null != goSlot)
			{
				CCostumeSlot costumeSlot = goSlot.gameObject.GetComponent<CCostumeSlot>();
				costumeSlot.m_Owner = gameObject;
				costumeSlot.CostumeOffset = 8.0f;
				costumeSlot.CostumeInfo = CCostumeManager.Instance.m_CostumeData.Body[i];
				m_mapCostumeSlot.Add(costumeSlot.CostumeInfo.id, costumeSlot);
			}

			m_GridBody.Reposition();
		}

		for (int i = 0; i < CCostumeManager.Instance.m_CostumeData.Bag.Count; i++)
		{
			GameObject goSlot = NGUITools.AddChild(m_GridBag.gameObject, CLobbyManager.THIS.m_CostumeSlot);
			if (null != goSlot)
			{
				CCostumeSlot costumeSlot = goSlot.gameObject.GetComponent<CCostumeSlot>();
				costumeSlot.m_Owner = gameObject;
				costumeSlot.CostumeOffset = 8.0f;
				costumeSlot.CostumeInfo = CCostumeManager.Instance.m_CostumeData.Bag[i];
				m_mapCostumeSlot.Add(costumeSlot.CostumeInfo.id, costumeSlot);
			}

			m_GridBag.Reposition();
		}

		// The scroll view is reset once, after all three grids are filled.
		m_ScrollView.ResetPosition();

		int iInUsed = CCostumeManager.Instance.m_CharacterCostume.Head.inUsed;
		CCostumeInfo costumeInfo;
		if (CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(iInUsed, out costumeInfo))
		{
			SelectCostumeInfo = costumeInfo;
			SelectCostumeItemId = costumeInfo.id;
		}
	}

	/// <summary>
	/// Order matters: RefreshSlotStatus clears every flag and sets owned ones, RefreshHero then
	/// marks worn slots InUse and selected, and re-assigning SelectCostumeInfo restores the
	/// selection marker and recomputes ItemStatus from these fresh flags, so a costume that has
	/// just become worn now shows status 2.
	/// </summary>
	public void Refresh()
	{
		// Slot status
		RefreshSlotStatus();

		// Hero
		RefreshHero();

		int iSelect = SelectCostumeItemId;
		CCostumeInfo costumeInfo;
		if (CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(iSelect, out costumeInfo))
		{
			SelectCostumeInfo = costumeInfo;
			SelectCostumeItemId = costumeInfo.id;
		}
	}

	/// <summary>
	/// Clears Has, InUse and SlotSelected on all slots, then sets Has for each id in the
	/// character's three owned lists; ids without a slot are skipped.
	/// </summary>
	public void RefreshSlotStatus()
	{
		CCostumeSlot slot;
		Dictionary<int, CCostumeSlot>.Enumerator iter = m_mapCostumeSlot.GetEnumerator();
		while (iter.MoveNext())
		{
			iter.Current.Value.Has = false;
			iter.Current.Value.InUse = false;
			iter.Current.Value.SlotSelected = false;
		}

		for (int i = 0; i < CCostumeManager.Instance.m_CharacterCostume.Head.has.Count; i++)
		{
			if (m_mapCostumeSlot.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Head.has[i], out slot))
				slot.Has = true;
		}

		for (int i = 0; i < CCostumeManager.Instance.m_CharacterCostume.Body.has.Count; i++)
		{
			if (m_mapCostumeSlot.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Body.has[i], out slot))
				slot.Has = true;
		}

		for (int i = 0; i < CCostumeManager.Instance.m_CharacterCostume.Bag.has.Count; i++)
		{
			if (m_mapCostumeSlot.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Bag.has[i], out slot))
				slot.Has = true;
		}
	}

	/// <summary>
	/// For each category, shows the worn costume's front and back sprites and marks its slot InUse
	/// (which also sets Has) and selected. A worn id missing from m_mapCostumeInfo leaves that
	/// category's sprites as they were. Other slots' InUse flags are not cleared here; Refresh
	/// calls RefreshSlotStatus first to clear them.
	/// </summary>
	public void RefreshHero()
	{
		CCostumeInfo costumeInfo;
		CCostumeSlot slot;

		if (CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Head.inUsed, out costumeInfo))
		{
			HeroFront_Head = CAssetBundleManager.GetSprite(costumeInfo.front);
			HeroBack_Head = CAssetBundleManager.GetSprite(costumeInfo.back);
			if (m_mapCostumeSlot.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Head.inUsed, out slot))
			{
				slot.InUse = true;
				slot.SlotSelected = true;
			}
		}

		if (CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Body.inUsed, out costumeInfo))
		{
			HeroFront_Body = CAssetBundleManager.GetSprite(costumeInfo.front);
			HeroBack_Body = CAssetBundleManager.GetSprite(costumeInfo.back);
			if (m_mapCostumeSlot.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Body.inUsed, out slot))
			{
				slot.InUse = true;
				slot.SlotSelected = true;
			}
		}

		if (CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed, out costumeInfo))
		{
			HeroFront_Bag = CAssetBundleManager.GetSprite(costumeInfo.front);
			HeroBack_Bag = CAssetBundleManager.GetSprite(costumeInfo.back);
			if (m_mapCostumeSlot.TryGetValue(CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed, out slot))
			{
				slot.InUse = true;
				slot.SlotSelected = true;
			}
		}

	}

	/// <summary>
	/// Hides this panel through the lobby manager.
	/// </summary>
	public void OnCancel()
	{
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ICostumeMarketPanel.gameObject, false, false);
	}

	/// <summary>
	/// Write-only sprite setters for the six hero layers: front and back for head, body and bag.
	/// </summary>
	public Sprite HeroFront_Head
	{
		set { m_HeroFront_Head.sprite2D = value; }
	}
	public Sprite HeroFront_Body
	{
		set { m_HeroFront_Body.sprite2D = value; }
	}
	public Sprite HeroFront_Bag
	{
		set { m_HeroFront_Bag.sprite2D = value; }
	}
	public Sprite HeroBack_Head
	{
		set { m_HeroBack_Head.sprite2D = value; }
	}
	public Sprite HeroBack_Body
	{
		set { m_HeroBack_Body.sprite2D = value; }
	}
	public Sprite HeroBack_Bag
	{
		set { m_HeroBack_Bag.sprite2D = value; }
	}

	/// <summary>
	/// Handles a click sent by CCostumeSlot.OnClick; a repeat click on the selected id, or an id
	/// with no costume info, does nothing. Otherwise the info area follows the new costume, the
	/// hero previews it in the category chosen by id range, and the previous slot loses its marker.
	/// The preview is not saved: RefreshHero or a tab switch restores the worn sprites.
	/// </summary>
	public void OnCostumeSelected(int iId)
	{
		Debug.Log("OnCostumeSelected : ID=" + iId);

		if (iId == SelectCostumeItemId)
			return;

		CCostumeInfo costumeInfo;
		if (!CCostumeManager.Instance.m_mapCostumeInfo.TryGetValue(iId, out costumeInfo))
			return;

		// Common
		SelectCostumeInfo = costumeInfo;
		
		int iIndex = 0;
		// Category from id: 3000 and up is bag, 2000 to 2999 body, anything lower head; e.g. id
		// 2150 gives index 1 and replaces only the body sprites.
		if (3000 <= iId)
			iIndex = 2;
		else if (2000 <= iId)
			iIndex = 1;

		// Each type
		switch (iIndex)
		{
			case 0:
				HeroFront_Head = CAssetBundleManager.GetSprite(costumeInfo.front);
				HeroBack_Head = CAssetBundleManager.GetSprite(costumeInfo.back);
				break;
			case 1:
				HeroFront_Body = CAssetBundleManager.GetSprite(costumeInfo.front);
				HeroBack_Body = CAssetBundleManager.GetSprite(costumeInfo.back);
				break;
			case 2:
				HeroFront_Bag = CAssetBundleManager.GetSprite(costumeInfo.front);
				HeroBack_Bag = CAssetBundleManager.GetSprite(costumeInfo.back);
				break;
		}



		// The previous id is kept before being overwritten so its slot can be unselected; the new
		// slot was already marked by the SelectCostumeInfo setter.
		int iPrevSelectId = SelectCostumeItemId;
		SelectCostumeItemId = iId;

		// Unselect prev one
		CCostumeSlot slot;
		if (m_mapCostumeSlot.TryGetValue(iPrevSelectId, out slot))
			slot.SlotSelected = false;
	}

	/// <summary>
	/// Shows the front hero view and dims the back button to alpha 107.
	/// </summary>
	public void OnFrontHeroButton()
	{
		m_HeroBack.SetActive(false);
		m_HeroFront.SetActive(true);
		m_spFrontButton.color = new Color32(255, 255, 255, 255);
		m_spBackButton.color = new Color32(255, 255, 255, 107);
	}

	/// <summary>
	/// Shows the back hero view and dims the front button to alpha 107.
	/// </summary>
	public void OnBackHeroButton()
	{
		m_HeroBack.SetActive(true);
		m_HeroFront.SetActive(false);
		m_spBackButton.color = new Color32(255, 255, 255, 255);
		m_spFrontButton.color = new Color32(255, 255, 255, 107);
	}

	/// <summary>
	/// Runs the purchase as a coroutine so it can wait on dialogs and the server request.
	/// </summary>
	public void OnBuyButton()
	{
		StartCoroutine(CoBuyButton());
	}

	/// <summary>
	/// Leaves at once when nothing is selected, the costume has no slot, or it is already owned. If
	/// the confirmation dialog is declined, only the shown panel is refreshed; if it is accepted,
	/// funds are checked, the server request runs behind a loading indicator, and on success the
	/// costume is equipped and the panel refreshed before an OK dialog reports the outcome.
	/// </summary>
	IEnumerator CoBuyButton()
	{
		if (null == m_SelectCostumeInfo)
			yield break;

		CCostumeSlot slot;
		if (!m_mapCostumeSlot.TryGetValue(m_SelectCostumeInfo.id, out slot) || slot.Has)
			yield break;

		CLobbyManager.THIS.IBuyNowPanel.Title = Localization.Get("PURCHASE");
		CLobbyManager.THIS.IBuyNowPanel.Message = Localization.Get("PurchaseCostumeMessage");

		CLobbyManager.THIS.MenuMode = true;
		yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CLobbyManager.THIS.IBuyNowPanel));

		if (CLobbyManager.THIS.IBuyNowPanel.Result)
		{
			// Check gold or diamond
			if (100000 < m_SelectCostumeInfo.price)
			{
				// Diamond
				int iNeedDiamond = m_SelectCostumeInfo.price - 100000;
				// Prices above 100000 are diamond prices with 100000 taken off, so 100250 needs
				// 250 diamonds, while 800 is checked against 800 gold. A shortfall opens the
				// matching not-enough panel and ends the coroutine, skipping the final
				// RefreshShowPanel.
				if (iNeedDiamond > CUserInfo.Instance.Diamond)
				{
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
					yield break;
				}
			}
			else
			{
				// Gold
				if (m_SelectCostumeInfo.price > CUserInfo.Instance.Gold)
				{
					CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.INotEnoughGoldPanel.gameObject, true, false);
					yield break;
				}
			}

			CLobbyManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
			// The loading indicator stays up for the whole server request and is hidden before the
			// result is read.
			CLobbyManager.THIS.ShowLoadingProgress(true);

			// Request purchase
			yield return StartCoroutine(CServerManager.Instance.CoPurchaseCostume(m_SelectCostumeInfo.id));

			CLobbyManager.THIS.ShowLoadingProgress(false);

			// process result
			if (CServerManager.Instance.PurchaseCostumeResult)
			{
				// Equips the bought costume, then Refresh rebuilds slots and hero from the updated
				// manager data before the success dialog opens.
				CLobbyManager.THIS.OnCostumeEquipped(m_SelectCostumeInfo);
				Refresh();
				CLobbyManager.THIS.UpdateUserInfo();
				// Success..
				CLobbyManager.THIS.IOkPanel.Title = Localization.Get("PurchaseCostume");
				CLobbyManager.THIS.IOkPanel.Message = Localization.Get("CostumePurchaseSuccess");
				CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
			}
			else
			{
				// Failed..
				CLobbyManager.THIS.IOkPanel.Title = Localization.Get("PurchaseCostume");
				CLobbyManager.THIS.IOkPanel.Message = Localization.Get("CostumePurchaseFailed");
				CLobbyManager.THIS.MenuMode = true;
				yield return StartCoroutine(CCoFuncEx.CoShowOkPanel(CLobbyManager.THIS.IOkPanel));
				CLobbyManager.THIS.RefreshShowPanel();
			}
		}
		// Reached whether the confirmation was declined or the flow went on to a result dialog;
		// only the early exits above skip it.
		CLobbyManager.THIS.RefreshShowPanel();
	}

	/// <summary>
	/// Tab buttons go through SelectTabButton, so clicking the current tab still resets scroll and
	/// selection.
	/// </summary>
	public void OnHeadTabButton()
	{
		SelectTabButton = 0;
	}

	public void OnBodyTabButton()
	{
		SelectTabButton = 1;
	}

	public void OnBagTabButton()
	{
		SelectTabButton = 2;
	}

    public void OnLoadPanel()
    { 
    }

	/// <summary>
	/// Equips the selected costume through the lobby manager and refreshes; does nothing when no
	/// costume is selected. The equip button is shown only for ItemStatus 1.
	/// </summary>
	public void OnClickedEquip()
	{
		if (null != m_SelectCostumeInfo)
		{
			CLobbyManager.THIS.OnCostumeEquipped(m_SelectCostumeInfo);
			Refresh();
		}
	}
}
