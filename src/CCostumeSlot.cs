/*
 * Presents one costume in a market grid: item image, gold or diamond price, and owned, in-use and
 * selected markers driven by its flag properties. The panel sets m_Owner, CostumeOffset and
 * CostumeInfo after creating it, then toggles Has, InUse and SlotSelected; a click forwards the
 * costume id to the owner.
 */
using UnityEngine;

public class CCostumeSlot : MonoBehaviour
{
	/// <summary>
	/// Receives OnCostumeSelected on click, so it must be set before the slot is clicked.
	/// </summary>
	public GameObject m_Owner;

	private UIButton	m_SlotButton;
	private UI2DSprite	m_SlotSprite;
	private UI2DSprite	m_ItemSprite;
	private UISprite	m_InUse;
	private UI2DSprite	m_Has;
	private UI2DSprite	m_Select;
	private UI2DSprite	m_Price;
	private UI2DSprite	m_PriceGold;
	private UI2DSprite	m_PriceDiamond;
	private UILabel		m_PriceGoldLabel;
	private UILabel		m_PriceDiamondLabel;
	private string		m_spriteName;

	private float m_fCostumeOffset;
	private CCostumeInfo m_CostumeInfo;

	// Price values
	private int m_iPrice;


	// States
	private bool m_bInUse;
	private bool m_bHas;
	private bool m_bSlotSelected;

	void Awake()
	{
		m_SlotButton	= GetComponent<UIButton>();
		m_SlotSprite	= GetComponent<UI2DSprite>();
		m_InUse			= transform.FindChild("InUse").GetComponent<UISprite>();
		m_Has			= transform.FindChild("Has").GetComponent<UI2DSprite>();
		m_Select		= transform.FindChild("Select").GetComponent<UI2DSprite>();
		m_ItemSprite	= transform.FindChild("Item").GetComponent<UI2DSprite>();
		m_Price			= transform.FindChild("Price").GetComponent<UI2DSprite>();
		m_PriceGold		= m_Price.transform.FindChild("Price_Gold").GetComponent<UI2DSprite>();
		m_PriceDiamond	= m_Price.transform.FindChild("Price_Diamond").GetComponent<UI2DSprite>();
		m_PriceGoldLabel	= m_PriceGold.transform.FindChild("Label").GetComponent<UILabel>();
		m_PriceDiamondLabel	= m_PriceDiamond.transform.FindChild("Label").GetComponent<UILabel>();

		// All flags start false, so a new slot shows its price and no markers.
		Has = false;
		InUse = false;
		SlotSelected = false;
	}

	public float CostumeOffset
	{
		get
		{
			return m_fCostumeOffset;
		}
		set
		{
			m_fCostumeOffset = value;
			m_ItemSprite.transform.localPosition = new Vector3(0.0f, m_fCostumeOffset, 0.0f);
		}
	}

	public CCostumeInfo CostumeInfo
	{
		get
		{
			return m_CostumeInfo;
		}
		set
		{
			// A null value is ignored, keeping the previous costume and image.
			if (null == value)
				return;

			m_CostumeInfo = value;

			// Costume image
			m_ItemSprite.sprite2D = CAssetBundleManager.GetSprite(m_CostumeInfo.front);

			// Price
			Price = m_CostumeInfo.price;
		}
	}

	private int Price
	{
		get
		{
			return m_iPrice;
		}
		set
		{
			m_iPrice = value;

			// Above 100000 the price is shown as diamonds with 100000 subtracted, e.g. 100250
			// shows 250 on the diamond badge; otherwise the gold badge shows the value.
			if (100000 < value)
			{
				m_PriceGold.gameObject.SetActive(false);
				m_PriceDiamond.gameObject.SetActive(true);
				int iPrice = value - 100000;
				m_PriceDiamondLabel.text = iPrice.ToString("# ##0");
			}
			else
			{
				m_PriceGold.gameObject.SetActive(true);
				m_PriceDiamond.gameObject.SetActive(false);
				m_PriceGoldLabel.text = value.ToString("# ##0");
			}
		}
	}
	
	/// <summary>
	/// Setting true also sets Has, so a worn slot always reads as owned; setting false leaves Has
	/// as it is.
	/// </summary>
	public bool InUse
	{
		get
		{
			return m_bInUse;
		}
		set
		{
			m_bInUse = value;
			if (m_bInUse)
			{
				m_InUse.gameObject.SetActive(true);
				Has = true;
			}
			else
				m_InUse.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Owned slots hide the price and show the owned marker instead.
	/// </summary>
	public bool Has
	{
		get
		{
			return m_bHas;
		}
		set
		{
			m_bHas = value;
			if (m_bHas)
			{
				m_Price.gameObject.SetActive(false);
				m_Has.gameObject.SetActive(true);
			}
			else
			{
				m_Price.gameObject.SetActive(true);
				m_Has.gameObject.SetActive(false);
			}
		}
	}

	public bool SlotSelected
	{
		set
		{
			m_bSlotSelected = value;
			if (m_bSlotSelected)
				m_Select.gameObject.SetActive(true);
			else
				m_Select.gameObject.SetActive(false);
		}
	}


	public void OnClick()
	{
		// DontRequireReceiver keeps SendMessage from logging an error when the owner lacks the
		// method; m_CostumeInfo must be set before a click.
		m_Owner.SendMessage("OnCostumeSelected", m_CostumeInfo.id, SendMessageOptions.DontRequireReceiver);
	}
}
