/*
 * Drives one tool slot in the toolbox UI. Awake finds the game manager, the ToolBox under its UI
 * root, and the slot's child widgets. HasCount shows either the count label or, at zero, an add
 * button; ToolSelected toggles the selection highlight; Refresh applies the open state to the mask
 * and label. Clicks on an open slot go to CToolBox.OnToolSlotClicked with ToolIndex, and CToolBox
 * in turn sets counts and selection back through these properties.
 */
using UnityEngine;
using Constants;

public class CToolSlot : MonoBehaviour
{
	private CGameManager m_gm;
	private CToolBox m_ToolBox;
	private Transform m_fxHighlight;
	private UI2DSprite m_ToolIcon;
	private UILabel m_lbCount;
	private UI2DSprite m_ToolSelected;
	private UI2DSprite m_MaskLayer;
	private Transform m_AddButton;
	
	/// <summary>
	/// Awake tints the slot background with the disable colour; the enable colour is stored
	/// alongside it.
	/// </summary>
	private Color32 m_rgbDisable;
	private Color32 m_rgbEnable;

	/// <summary>
	/// CToolBox.LoadToolBoxSetting sets this true for every slot; while it is false, clicks are
	/// ignored.
	/// </summary>
	public bool SlotOpend;

	/// <summary>
	/// Sent to CToolBox on click and used there as an index into m_ToolSlots; values outside that
	/// array make the click do nothing.
	/// </summary>
	public int ToolIndex = -1;
	/// <summary>
	/// Numeric id that CBoardManager.GetToolId maps to a board item id.
	/// </summary>
	public int ToolId = -1;

	public int m_iHasCount;

	private bool m_bToolSelected = false;
	
	private float m_fPrevMaskValue = 1.0f;
	private float m_fCurrentMaskValue = 1.0f;

	/// <summary>
	/// An open slot hides its mask layer, and a closed slot hides its count label and add button.
	/// In both cases the mask's fill is reset to full.
	/// </summary>
	public void Refresh()
	{
		if(SlotOpend)
		{
			m_MaskLayer.gameObject.SetActive(false);
		}
		else
		{
			m_lbCount.gameObject.SetActive(false);
			m_AddButton.gameObject.SetActive(false);
		}
		
		m_MaskLayer.fillAmount = 1.0f;
	}

	public int HasCount
	{
		get
		{
			return m_iHasCount;
		}
		set
		{
			m_iHasCount = value;

			// Only exactly zero shows the add button; a negative value is shown as a number.
			if(m_iHasCount == 0)
			{
				m_lbCount.text = string.Empty;
				m_lbCount.gameObject.SetActive(false);

				m_AddButton.gameObject.SetActive(true);
			}
			else
			{
				m_lbCount.gameObject.SetActive(true);
				m_AddButton.gameObject.SetActive(false);

				m_lbCount.text = m_iHasCount.ToString();
			}
		}
	}

	public bool ToolSelected
	{
		get { return m_bToolSelected; }
		set
		{
			m_bToolSelected = value;
			m_ToolSelected.enabled = m_bToolSelected;
		}
	}

	public void UpdateToolSlot()
	{
	}

	/// <summary>
	/// Depends on an object named GameManager with a ToolBox child under its UI root, and on this
	/// slot's named children; a missing one leaves a null that throws on the GetComponent call.
	/// </summary>
	void Awake()
	{
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
		
		m_ToolBox = m_gm.m_UIRoot.transform.FindChild("ToolBox").GetComponent<CToolBox>();
		
		m_ToolIcon = transform.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_lbCount = transform.FindChild("Count").GetComponent<UILabel>();
		m_ToolSelected = transform.FindChild("Selected").GetComponent<UI2DSprite>();
		m_MaskLayer = transform.FindChild("MaskLayer").GetComponent<UI2DSprite>();
		m_AddButton = transform.FindChild("AddButton");
		
		m_rgbDisable = new Color32(208, 174, 124, 255);
		m_rgbEnable = new Color32(255, 255, 255, 255);
		GetComponent<UI2DSprite>().color = m_rgbDisable;

		m_fPrevMaskValue = 1f;
		m_fCurrentMaskValue = 1f;
	}

	/// <summary>
	/// Called by the UI event system when the slot is clicked.
	/// </summary>
	void OnClick()
	{
		OnToolSlotClick();
	}

	private void OnToolSlotClick()
	{
		if(SlotOpend)
		{
			m_ToolBox.OnToolSlotClicked(ToolIndex);
		}
	}
}
