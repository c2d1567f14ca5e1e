/*
 * Shows one friend's row: name, rank, level number, picture and up to three tool slots, each with
 * an item icon, a grade badge and a live cooldown. SetFriendInfo stores the friend data and calls
 * RefreshFriendInfo. That method fills the labels and, for each slot key present in the friend's
 * slot map, draws the icon through RefreshToolIcon and starts a CoCoolTime coroutine. Awake must
 * run first, since every refresh writes through the child references it caches.
 */
using UnityEngine;
using System.Collections;
using KiiCorp.Cloud.Storage; 

public class CFriendAreaPanel : MonoBehaviour 
{
	private bool sendActive;
	private bool requestActive;

	private CFriendInfoEx m_FriendInfoEx;
	private CToolSlotData slotData;

	private GameObject[]	m_ToolSlot;
	private GameObject[]	m_ToolSlotCoolTime;
	private UILabel[]		m_ToolCoolTimeLabel;
	private UI2DSprite[]	m_ToolSlotIcon;
	private UI2DSprite[] 	m_ToolSlotGrade;
	private UILabel[]		m_ToolSlotGradeLabel;

	private UILabel			m_NameLabel;
	private UILabel			m_RankLabel;
	private UILabel			m_LevelLabel;

	private UI2DSprite 		m_Friend;
	private UI2DSprite		m_LevelSprite;

	private int				RankNum;
	private int				m_iRank;
	private bool			m_bOnClicked;

	void Awake()
	{
		// Each array holds three entries. Index i is wired below to the child named ToolSlot(i+1),
		// and the refresh loop and the cooldown labels use the same index.
		m_ToolSlot = new GameObject[3];
		m_ToolSlotCoolTime = new GameObject[3];
		m_ToolCoolTimeLabel = new UILabel[3];
		m_ToolSlotIcon = new UI2DSprite[3];
		m_ToolSlotGrade = new UI2DSprite[3];
		m_ToolSlotGradeLabel = new UILabel[3];

		m_NameLabel = transform.FindChild("NameLabel").GetComponent<UILabel>();
		m_RankLabel = transform.FindChild("RankLabel").GetComponent<UILabel>();
		m_LevelLabel = transform.FindChild("LevelLabel").GetComponent<UILabel>();

		m_Friend = transform.FindChild("FriendPicture").GetComponent< UI2DSprite >();

		m_LevelSprite = transform.FindChild("LevelLabel").FindChild("LeveSprite").GetComponent<UI2DSprite>();

		m_ToolSlot[0] = transform.FindChild("ToolSlot1").gameObject;
		m_ToolSlotIcon[0] = m_ToolSlot[0].transform.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolSlotCoolTime[0] = m_ToolSlot[0].transform.FindChild("CoolTime").gameObject;
		m_ToolCoolTimeLabel[0] = m_ToolSlotCoolTime[0].transform.FindChild("Label").GetComponent<UILabel>();
		m_ToolSlotGrade[0] = m_ToolSlot[0].transform.FindChild("Grade").GetComponent<UI2DSprite>();
		m_ToolSlotGradeLabel[0] = m_ToolSlotGrade[0].transform.FindChild("Label").GetComponent<UILabel>();

		m_ToolSlot[1] = transform.FindChild("ToolSlot2").gameObject;
		m_ToolSlotIcon[1] = m_ToolSlot[1].transform.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolSlotCoolTime[1] = m_ToolSlot[1].transform.FindChild("CoolTime").gameObject;
		m_ToolCoolTimeLabel[1] = m_ToolSlotCoolTime[1].transform.FindChild("Label").GetComponent<UILabel>();
		m_ToolSlotGrade[1] = m_ToolSlot[1].transform.FindChild("Grade").GetComponent<UI2DSprite>();
		m_ToolSlotGradeLabel[1] = m_ToolSlotGrade[1].transform.FindChild("Label").GetComponent<UILabel>();

		m_ToolSlot[2] = transform.FindChild("ToolSlot3").gameObject;
		m_ToolSlotIcon[2] = m_ToolSlot[2].transform.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolSlotCoolTime[2] = m_ToolSlot[2].transform.FindChild("CoolTime").gameObject;
		m_ToolCoolTimeLabel[2] = m_ToolSlotCoolTime[2].transform.FindChild("Label").GetComponent<UILabel>();
		m_ToolSlotGrade[2] = m_ToolSlot[2].transform.FindChild("Grade").GetComponent<UI2DSprite>();
		m_ToolSlotGradeLabel[2] = m_ToolSlotGrade[2].transform.FindChild("Label").GetComponent<UILabel>();
	}

	/// <summary>
	/// Replaces the shown friend and redraws at once, so it must be called after Awake has cached
	/// the children.
	/// </summary>
	public void SetFriendInfo( CFriendInfoEx friendInfoex, int rank )
	{
		m_FriendInfoEx = friendInfoex;
		m_iRank = rank;

		RefreshFriendInfo();
	}

	private void RefreshFriendInfo()
	{
		m_NameLabel.text = m_FriendInfoEx.name;
		m_RankLabel.text = m_FriendInfoEx.GetRank().ToString();
		
		m_LevelLabel.text = m_FriendInfoEx.lastComplete.ToString();

		// A friend without a picture gets the lobby's shared placeholder sprite. In both cases the
		// sprite is then forced to 42 by 42.
		if(null != m_FriendInfoEx.picture)
		{
			m_Friend.sprite2D	= m_FriendInfoEx.picture;
		}
		else
		{
			m_Friend.sprite2D = CLobbyManager.THIS.spFriendNull;
		}
		m_Friend.height		= 42;
		m_Friend.width		= 42;
		
		// The countdowns of an earlier refresh stop; each slot starts its own again below.
		StopAllCoroutines();
		CFriendSlotInfo slotInfo;
		for(int i = 0; i < 3; ++i)
		{
			// Slot keys are 1-based. A missing key hides that slot's icon, grade and cooldown.
			if(m_FriendInfoEx.slotData.TryGetValue(i+1, out slotInfo))
			{
				m_ToolSlotIcon[i].gameObject.SetActive(true);
				RefreshToolIcon(m_ToolSlotIcon[i], slotInfo.ItemCode, slotInfo.ItemRank, m_ToolSlotGrade[i] );
				CLobbyManager.THIS.SetItemGradeBG(m_ToolSlotGrade[i], m_ToolSlotGradeLabel[i], slotInfo.ItemRank);
				// A new countdown coroutine starts on every refresh, after the earlier ones stopped.
				StartCoroutine(CoCoolTime(m_ToolSlotCoolTime[i].transform, (i + 1)));
			}
			else
			{
				m_ToolSlotIcon[i].gameObject.SetActive(false);
				m_ToolSlotGrade[i].gameObject.SetActive(false);
				m_ToolSlotCoolTime[i].SetActive(false);
			}
		}
	}


	/// <summary>
	/// Looks the item up by ItemCode * 100 + ItemRank; for example, code 12 with rank 3 gives key
	/// 1203. On a hit the icon takes the bundle sprite at its native size. On a miss only the grade
	/// badge is hidden, and the icon keeps whatever sprite it had.
	/// </summary>
	public void RefreshToolIcon(UI2DSprite ToolIcon, int ItemCode, int ItemRank, UI2DSprite ToolGrade)
	{
		int		id;
		id = ItemCode * 100 + ItemRank;
		CItemInfo itemInfo;
		if (CInventory.Instance.m_mapItemInfo.TryGetValue(id, out itemInfo) && itemInfo != null)
		{
			ToolIcon.sprite2D = CAssetBundleManager.GetSprite(itemInfo.iconName);
			ToolIcon.MakePixelPerfect();
		}
		else
		{
			ToolGrade.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Counts down a 12-hour cooldown (43,200,000 ms) from the slot's timestamp and rewrites the
	/// slot's label once a second. iIndex is 1-based and picks slotT1 to slotT3; any other value
	/// leaves the start time at 0.
	/// </summary>
	IEnumerator CoCoolTime(Transform tr, int iIndex)
	{
		long 	slotTime = 0;
		switch(iIndex)
        {
		case 1:
			slotTime = m_FriendInfoEx.slotT1;
			break;
		case 2:
			slotTime = m_FriendInfoEx.slotT2;
			break;
		case 3:
			slotTime = m_FriendInfoEx.slotT3;
			break;
		}

		// Elapsed time in milliseconds. The overlay shows only when fewer than 720 minutes, that
		// is 12 hours, have passed; otherwise it is hidden at once.
		long span = CUserInfo.getTime() - slotTime;
		long min = span / 1000 / 60;
		long sec = (span / 1000) % 60;
		long hour = 0;
        if( 720 > min )
        {
			tr.gameObject.SetActive(true);

			while( Application.isPlaying && 43200000L > span)
            {
                span	= CUserInfo.getTime() - slotTime;

                // Worked case: for a start three hours ago, span is 10,800,000 and left is
                // 32,400,000. That gives sec 32400, min 540 and hour 9, then sec 0 and min 0, so
                // the label reads 09:00:00.
                long left = 43200000L - span;

                sec		= left / 1000;
				min		= sec / 60;

				hour	= min / 60;
				sec 	= sec - (min*60);
				min		-= (hour*60)	;

				m_ToolCoolTimeLabel[iIndex-1].text	= string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);

                yield return new WaitForSeconds(1.0f);
            }
            // Reached when the 12 hours are over or play stops, and the cooldown overlay is then
            // hidden.
            tr.gameObject.SetActive(false);
        }
        else
        {
			tr.gameObject.SetActive(false);
        }
	}
}
