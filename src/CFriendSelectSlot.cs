/*
 * Shows the friend-and-tool choice held in CFriendManager's static selection fields as one slot.
 * With nothing chosen it shows a placeholder and an add button; otherwise it shows the chosen
 * friend's picture, name, rank and tool. Awake caches the child widgets by name, so those children
 * must exist before Refresh or the button handlers run. A click with nothing chosen opens the
 * friend tool select panel, and the cancel button clears the shared selection and redraws the
 * slot.
 */
using UnityEngine;

public class CFriendSelectSlot : MonoBehaviour 
{
	private UILabel				m_IDLabel;
	private UILabel				m_FriendRank;
	private UI2DSprite			m_ToolIcon;
	private Transform			m_FriendToolSlot;
	private GameObject			m_ToolLock;
	
	private CFriendInfoEx		m_FriendInfo;
	private CFriendSlotInfo		m_FriendSlotInfo;
	
	private Transform			m_AddToolButton;
	private Transform			m_CancelToolButton;
	
	private UI2DSprite			m_Grade;
	private UILabel				m_GradeLabel;

	public	Sprite				spFriendDefaultPicture;
	public	Sprite				spFontSelect;
	
	
	void Awake()
	{
		m_IDLabel 			= transform.FindChild("IDLabel").GetComponent<UILabel>();
		m_FriendRank		= transform.FindChild("Rank").GetComponent<UILabel>();
		
		m_FriendToolSlot 	= transform.FindChild("FriendToolSlot");
		m_ToolIcon			= m_FriendToolSlot.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		
		m_AddToolButton		= m_FriendToolSlot.transform.FindChild("AddToolButton");
		m_CancelToolButton	= m_FriendToolSlot.transform.FindChild("CancelToolButton");
		
		m_Grade				= m_FriendToolSlot.transform.FindChild("Grade").GetComponent<UI2DSprite>();
		m_GradeLabel		= m_Grade.transform.FindChild("Label").GetComponent<UILabel>();

		
	}
	void OnClick()
	{
		OnSlotClick();
	}

	/// <summary>
	/// Only opens the select panel while no friend is chosen (null info or null id); once a choice
	/// is made a click does nothing, and the cancel button is the way to clear it.
	/// </summary>
	public void OnSlotClick()
	{
		if (CFriendManager.m_SelectedFriendInfoEx == null || CFriendManager.m_SelectedFriendInfoEx.id == null)
		{
			CLobbyManager.THIS.IFriendToolSelectPanel.Refresh();
			CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IFriendToolSelectPanel.gameObject, true);
		}
	}

	public void Refresh()
	{
		if (CFriendManager.m_SelectedFriendInfoEx == null || CFriendManager.m_SelectedFriendInfoEx.id == null)
		{
			// Both branches set the slot's own sprite and then force it to 72 by 72, so the
			// default picture and a friend picture draw at the same size.
			transform.GetComponent<UI2DSprite>().sprite2D = spFriendDefaultPicture;
			transform.GetComponent<UI2DSprite>().height   = 72;
			transform.GetComponent<UI2DSprite>().width    = 72;

			m_ToolIcon.sprite2D = spFontSelect;
			m_ToolIcon.MakePixelPerfect();
			
			m_IDLabel.gameObject.SetActive(false);
			m_FriendRank.gameObject.SetActive(false);
			m_Grade.gameObject.SetActive(false);
			m_AddToolButton.gameObject.SetActive(true);
			m_CancelToolButton.gameObject.SetActive(false);
		}
		else
		{
			transform.GetComponent<UI2DSprite>().sprite2D = CFriendManager.m_SelectedFriendInfoEx.picture;
			transform.GetComponent<UI2DSprite>().height   = 72;
			transform.GetComponent<UI2DSprite>().width    = 72;
			
			m_IDLabel.gameObject.SetActive(true);
			m_FriendRank.gameObject.SetActive(true);		
			
			m_IDLabel.text		= CFriendManager.m_SelectedFriendInfoEx.name;
			m_FriendRank.text	= CFriendManager.m_SelectedFriendInfoEx.GetRank().ToString();

			// m_SelectedFriendSlotInfo is read without a null check, so whoever sets a selected
			// friend must also set its slot info. If no item info matches the code and rank, the
			// tool icon and grade keep what they showed before.
			CItemInfo iteminfo = CInventory.Instance.GetItemInfo(CFriendManager.m_SelectedFriendSlotInfo.ItemCode, CFriendManager.m_SelectedFriendSlotInfo.ItemRank);

			if (iteminfo != null)
			{
				m_ToolIcon.sprite2D = CAssetBundleManager.GetSprite(iteminfo.iconName);
				m_ToolIcon.MakePixelPerfect();
				m_Grade.gameObject.SetActive(true);
				CLobbyManager.THIS.SetItemGradeBG(m_Grade, m_GradeLabel, CFriendManager.m_SelectedFriendSlotInfo.ItemRank);
			}
			
			m_AddToolButton.gameObject.SetActive(false);
			m_CancelToolButton.gameObject.SetActive(true);
		}
	}

	public void OnCancelToolButton()
	{
		// Clears all three selection fields together, with the slot number back to 0, so Refresh
		// falls into the placeholder branch; Refresh then sets the two button toggles again.
		CFriendManager.m_SelectedFriendInfoEx = null;
		CFriendManager.m_SelectedFriendSlotInfo = null;
		CFriendManager.m_SelectedFriendSlotNum = 0;
		
		m_AddToolButton.gameObject.SetActive(true);
		m_CancelToolButton.gameObject.SetActive(false);
		Refresh();
	}
	
	
}
