/*
 * Drives one tool slot in a friend's inventory. It shows the item icon and grade, runs a 12-hour
 * cooldown from the slot's timestamp, and on click hands the slot to CFriendManager.
 * SetFriendSlotInfo picks the timestamp, draws the icon and starts CoCoolTime, which sets
 * m_bAvailable. OnToolClick reads that flag, so a slot that was never given slot info stays
 * unclickable.
 */
using UnityEngine;
using System.Collections;
using KiiCorp.Cloud.Storage;

public class CFriendInventoryToolSlot : MonoBehaviour 
{
	Transform 				m_ToolCoolTime;
	UILabel					m_ToolCoolTimeLabel;
	
	UI2DSprite				m_spGrade;
	UILabel					m_lbGrade;
	UI2DSprite				m_ToolIcon;

	CFriendInfoEx			m_FriendInfoEx;
	CFriendSlotInfo			m_FriendSlotInfo;
	int						m_iSlotNum;
	long					m_lSlotTime;
	/// <summary>
	/// Starts false and becomes true only when CoCoolTime finds no cooldown left or finishes
	/// counting.
	/// </summary>
	bool					m_bAvailable;

	void Awake()
	{
		m_ToolIcon = transform.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolCoolTime = transform.FindChild("CoolTime");
		m_ToolCoolTimeLabel = m_ToolCoolTime.FindChild("Label").GetComponent<UILabel>();

		m_spGrade = transform.FindChild("Grade").GetComponent<UI2DSprite>();
		m_lbGrade = m_spGrade.transform.FindChild("Label").GetComponent<UILabel>();

		m_ToolCoolTime.gameObject.SetActive(false);
	}
	
	public void SetFriendSlotInfo( CFriendInfoEx friendInfoEx, CFriendSlotInfo FriendSlotInfo, int iSlotNum )
	{
		m_FriendInfoEx = friendInfoEx;
		m_FriendSlotInfo = FriendSlotInfo;
		m_iSlotNum = iSlotNum;

		if( null != m_FriendInfoEx )
		{

			// Slot numbers 1 to 3 pick the matching timestamp. Any other number, or a null friend,
			// keeps the previous m_lSlotTime.
			switch(iSlotNum)
			{
			case 1:
				m_lSlotTime = m_FriendInfoEx.slotT1;
				break;
			case 2:
				m_lSlotTime = m_FriendInfoEx.slotT2;
				break;
			case 3:
				m_lSlotTime = m_FriendInfoEx.slotT3;
				break;
			}
		}

		if( null != m_FriendSlotInfo )
		{
			m_ToolIcon.gameObject.SetActive(true);

			RefreshToolIcon(m_ToolIcon, m_FriendSlotInfo.ItemCode, m_FriendSlotInfo.ItemRank );

			StartCoroutine( CoCoolTime() );
		}
	}


	IEnumerator CoCoolTime()
	{
		long span = CUserInfo.getTime() - m_lSlotTime;
		long min = span / 1000 / 60;
		long sec = (span / 1000) % 60;
		long hour = 0;
		// Below 720 elapsed minutes (12 hours) the countdown runs. The loop also ends early once
		// this object is deactivated.
		if( 720 > min )
		{
			m_ToolCoolTime.gameObject.SetActive(true);
			m_bAvailable = false;
			
			while( gameObject.activeSelf && 43200000L > span)
			{
				span	= CUserInfo.getTime() - m_lSlotTime;
				
				long left = 43200000L - span;
				
				sec		= left / 1000;
				min		= sec / 60;
				
				hour	= min / 60;
				sec 	= sec - (min*60);
				min		-= (hour*60)	;
				
				m_ToolCoolTimeLabel.text	= string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
				
				yield return new WaitForSeconds(1.0f);
			}
			m_bAvailable = true;
			m_ToolCoolTime.gameObject.SetActive(false);
		}
		else
		{
			m_bAvailable = true;
			m_ToolCoolTime.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Uses the same key rule, ItemId * 100 + ItemRank. The grade badge is set from the rank only
	/// when the item is found, and hidden otherwise.
	/// </summary>
	public void RefreshToolIcon(UI2DSprite ToolIcon, int ItemId, int ItemRank)
	{
		int		id;
		id = ItemId * 100 + ItemRank;
		CItemInfo itemInfo;
		if (CInventory.Instance.m_mapItemInfo.TryGetValue(id, out itemInfo) && itemInfo != null)
		{
			ToolIcon.sprite2D = CAssetBundleManager.GetSprite(itemInfo.iconName);
			ToolIcon.MakePixelPerfect();
			CLobbyManager.THIS.SetItemGradeBG(m_spGrade, m_lbGrade, ItemRank);
		}
		else
		{
			m_spGrade.gameObject.SetActive(false);
		}
	}

	void OnClick()
	{
		OnToolClick();
	}

	public void OnToolClick()
	{
		if(!m_bAvailable)
			return;

		if(null == m_FriendSlotInfo || 0 == m_FriendSlotInfo.open || 0 == m_FriendSlotInfo.ItemCode || 0 == m_FriendSlotInfo.ItemRank)
		{
			return;
		}
		
		// The selection goes into the static CFriendManager fields before the parent is messaged,
		// so the parent's OnToolSelected handler can read them. Without a parent nothing is sent.
		CFriendManager.m_SelectedFriendInfoEx = m_FriendInfoEx;
		CFriendManager.m_SelectedFriendSlotInfo = m_FriendSlotInfo;
		CFriendManager.m_SelectedFriendSlotNum = m_iSlotNum;

		if ( null != transform.parent )
		{
			transform.parent.SendMessage("OnToolSelected");
		}
		
	}

}
