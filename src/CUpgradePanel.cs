/*
 * Shows an item upgrade screen that compares the selected item with its next rank, and runs the
 * upgrade. Setting SelectedItemInfo fills both sides from CInventory data, checks the four
 * material slots and the player's gold, and calls SetPossible to show either the upgrade button or
 * the gold purchase button. OnUpgradeButton asks for confirmation through the lobby's yes/no
 * panel. CoUpgradeItem then starts the server request, plays a timed effect, waits for
 * CServerManager's result flags, and shows either an error or the success sequence. Awake must
 * have cached the child widgets before SelectedItemInfo is set.
 */
using UnityEngine;
using System.Collections;

public class CUpgradePanel : MonoBehaviour {
	UISprite m_spImpossible;
	UISprite m_spPossible;
	
	UILabel m_lbCurName;
	UILabel m_lbCurLevel;
	UILabel m_lbCurLevel2;
	UILabel m_lbCurEnergy;
	UILabel m_lbCurExpertSkill;
	UI2DSprite m_spCurToolIcon;
	UI2DSprite m_spCurGradeBG;
	
	UI2DSprite m_spUPToolIcon;
	UILabel m_lbUPName;
	UILabel m_lbUPLevel;
	UILabel m_lbUPLevel2;
	UILabel m_lbUPEnergy;
	UILabel m_lbUPExpertSkill;
	UI2DSprite m_spUPGradeBG;
	
	UILabel m_lbUPGoldCashLabel1;
	UILabel m_lbUPGoldCashLabel2;
	
	Transform m_UpgradeButton;
	
	Transform m_UpgradeEffectPanel;
	UI2DSprite m_spUpgradeTool;
	
	GameObject m_objEffectTool;
	GameObject m_objEffect_start;
	GameObject m_objEffect_end;
	Transform m_SuccessMessage;
	UI2DSprite m_spUpgradeGrade;
	UILabel m_lbUpgradeGrade;
	
	GameObject m_objAfterBuildup_BackShine;
	
	/// <summary>
	/// Four material icons, one for each of upgradeItem1 to upgradeItem4 of the next-rank item.
	/// </summary>
	UI2DSprite[] m_ToolIcon;
	/// <summary>
	/// The same item one rank higher, or null when none exists. The SelectedItemInfo setter sets
	/// it, and CoUpgradeItem reads its rank again after a success.
	/// </summary>
	CItemInfo m_UpgradeItem;
	
	bool m_Possible;
	public bool TutorialMode;
	
	Transform m_PurchaseGoldButton;
	
	CItemInfo m_SelectedItemInfo;
	/// <summary>
	/// Setting this redraws both halves of the panel. It uses the references found in Awake, so it
	/// must not be set before Awake has run.
	/// </summary>
	public CItemInfo SelectedItemInfo {
		get {    
			return m_SelectedItemInfo;
		}    
		
		set {  
			m_SelectedItemInfo = value;
			
			// 1. BuildUpTool
			CLobbyManager.THIS.SetItemGradeBG( m_spCurGradeBG, m_lbCurLevel2, m_SelectedItemInfo.itemRank );
			CLobbyManager.THIS.SetItemGradeBG( m_spUpgradeGrade, m_lbUpgradeGrade, m_SelectedItemInfo.itemRank );
			
			// Localization keys are built from the item id and rank: id 12 at rank 3 gives
			// item12_n for the name and item12_3_i for the skill text.
			m_lbCurName.text = Localization.Get( string.Format( "item{0}_n", m_SelectedItemInfo.itemId ) );
			
			m_lbCurLevel.text = "Lv" + m_SelectedItemInfo.itemRank.ToString();
			
			m_lbCurEnergy.text = m_SelectedItemInfo.itemEnergy.ToString();
			
			m_lbCurExpertSkill.text = Localization.Get( string.Format( "item{0}_{1}_i", m_SelectedItemInfo.itemId, m_SelectedItemInfo.itemRank ) );
			
			m_spCurToolIcon.sprite2D = CAssetBundleManager.GetSprite( m_SelectedItemInfo.iconName );
			
			// 2. After BuildUpTool
			m_UpgradeItem = CInventory.Instance.GetItemInfo( m_SelectedItemInfo.itemId, m_SelectedItemInfo.itemRank + 1 );
			// With no next rank, the panel is marked impossible and the after-upgrade labels keep
			// whatever they showed before.
			if( m_UpgradeItem == null )
			{
				SetPossible( false );
				return;
			}
			
			// The "# ##0" format puts a literal space before the last three digits, so 1500 shows
			// as "1 500". The possible and impossible groups both get the same text.
			m_lbUPGoldCashLabel1.text = m_UpgradeItem.upgradeGold.ToString( "# ##0" );
			m_lbUPGoldCashLabel2.text = m_UpgradeItem.upgradeGold.ToString( "# ##0" );
			
			CItemInfo itemInfo;
			int iNeedCount = 0;
			int iOwnCount = 0;
			// Checks the four material slots: iNeedCount counts the non-zero slots, and iOwnCount
			// counts those the player holds a free copy of.
			for( int i=0; i<4; i++ )
			{
				int iUpgradeItem = 0;
				switch ( i )
				{
				case 0:
					iUpgradeItem = m_UpgradeItem.upgradeItem1;
					break;
				case 1:
					iUpgradeItem = m_UpgradeItem.upgradeItem2;
					break;
				case 2:
					iUpgradeItem = m_UpgradeItem.upgradeItem3;
					break;
				case 3:
					iUpgradeItem = m_UpgradeItem.upgradeItem4;
					break;
				}
				
				// A code of 0 means the slot needs nothing, so its icon is cleared and it adds to
				// neither count.
				if (iUpgradeItem == 0) {
					m_ToolIcon[i].sprite2D = null;
					continue;
				}
				else {
					iNeedCount++;
				}
				
				if( CInventory.Instance.m_mapItemInfo.TryGetValue( iUpgradeItem, out itemInfo ) )
				{
					m_ToolIcon[i].sprite2D = CAssetBundleManager.GetSprite( itemInfo.iconName );
				}
				
				// A material code packs item id and rank as id * 100 + rank, so 1203 means item 12
				// at rank 3.
				int checkItemID = iUpgradeItem/100;
				int checkItemRank = iUpgradeItem%100;
				
				bool isHave = false;
				
				for(int c=0; c<CInventory.Instance.m_UserItemData.Data.Count; c++)
				{
					// An inventory entry counts only if id and rank both match and inUse is 0, so
					// an item in use does not satisfy the slot.
					if(CInventory.Instance.m_UserItemData.Data[c].itemId == checkItemID
					   && CInventory.Instance.m_UserItemData.Data[c].itemRank == checkItemRank
					   && CInventory.Instance.m_UserItemData.Data[c].inUse == 0)
					{
						isHave = true;
						break;
					}
				}

				if( isHave )
				{
					// Owned materials are drawn fully opaque and missing ones at 0.4 alpha.
					m_ToolIcon[i].alpha = 1.0f;
					iOwnCount++;
				}
				else
				{
					m_ToolIcon[i].alpha = 0.4f;
				}
			}

			// The upgrade is possible only when gold covers upgradeGold and every needed material
			// is owned. For example, two needed and one owned fails even with enough gold.
			if( m_UpgradeItem.upgradeGold <= CUserInfo.Instance.Gold && iNeedCount == iOwnCount )
				SetPossible( true );
			else 
				SetPossible( false );

			// The after-upgrade side is filled only when a next rank exists, since the early
			// return above skips it.
			CLobbyManager.THIS.SetItemGradeBG( m_spUPGradeBG, m_lbUPLevel2, m_UpgradeItem.itemRank );
			
			
			m_lbUPName.text = Localization.Get( string.Format( "item{0}_n", m_UpgradeItem.itemId ) );
			
			m_lbUPLevel.text = "Lv" + m_UpgradeItem.itemRank.ToString();
			
			m_lbUPEnergy.text = m_UpgradeItem.itemEnergy.ToString();
			
			m_lbUPExpertSkill.text = Localization.Get( string.Format( "item{0}_{1}_i", m_UpgradeItem.itemId, m_UpgradeItem.itemRank ) );
			
			m_spUPToolIcon.sprite2D = CAssetBundleManager.GetSprite( m_UpgradeItem.iconName );
		}
	}
	
	/// <summary>
	/// Inventory index of the selected item, passed to the server upgrade call and, after a
	/// success, to the tool info panel; it is -1 until set.
	/// </summary>
	public int SelectedItemIndex = -1;
	/// <summary>
	/// Caches every child widget by its hierarchy path; if a child is renamed, these lookup chains
	/// throw instead of returning a widget.
	/// </summary>
	void Awake() {
		m_spCurToolIcon = transform.FindChild("BuildUpToolSlot").FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_lbCurName = transform.FindChild("BuildUpToolSlot").FindChild("ItemNameLabel").GetComponent<UILabel>();
		m_lbCurLevel = transform.FindChild("BuildUpToolSlot").FindChild("LevelLabel").GetComponent<UILabel>();
		m_lbCurLevel2 = transform.FindChild("BuildUpToolSlot").FindChild("Grade").FindChild("Label").GetComponent<UILabel>();
		m_spCurGradeBG = transform.FindChild("BuildUpToolSlot").FindChild("Grade").GetComponent<UI2DSprite>();
		m_lbCurEnergy = transform.FindChild("BuildUpToolSlot").FindChild("PowerLabel").GetComponent<UILabel>();
		m_lbCurExpertSkill = transform.FindChild("BuildUpToolSlot").FindChild("ExpertSkillLabel").GetComponent<UILabel>();
		
		m_spUPToolIcon = transform.FindChild("After_BuildUpToolSlot").FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_lbUPName = transform.FindChild("After_BuildUpToolSlot").FindChild("ItemNameLabel").GetComponent<UILabel>();
		m_lbUPLevel = transform.FindChild("After_BuildUpToolSlot").FindChild("LevelLabel").GetComponent<UILabel>();
		m_lbUPLevel2 = transform.FindChild("After_BuildUpToolSlot").FindChild("Grade").FindChild("Label").GetComponent<UILabel>();
		m_spUPGradeBG = transform.FindChild("After_BuildUpToolSlot").FindChild("Grade").GetComponent<UI2DSprite>();
		m_lbUPEnergy = transform.FindChild("After_BuildUpToolSlot").FindChild("PowerLabel").GetComponent<UILabel>();
		m_lbUPExpertSkill = transform.FindChild("After_BuildUpToolSlot").FindChild("ExpertSkillLabel").GetComponent<UILabel>();
		
		// The material icons live under ToolSlot0 to ToolSlot3 and match the four upgradeItem
		// fields by index.
		m_ToolIcon = new UI2DSprite[4];
		m_ToolIcon[0] = transform.FindChild("ToolSlot0").FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolIcon[1] = transform.FindChild("ToolSlot1").FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolIcon[2] = transform.FindChild("ToolSlot2").FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_ToolIcon[3] = transform.FindChild("ToolSlot3").FindChild("ToolIcon").GetComponent<UI2DSprite>();
		
		m_PurchaseGoldButton = transform.FindChild("Gold").FindChild("Button");
		
		m_spPossible = transform.FindChild("Possible").GetComponent<UISprite>();
		m_spImpossible = transform.FindChild("Impossible").GetComponent<UISprite>();
		
		// There are two cost labels because only one of the Possible and Impossible groups is
		// visible at a time.
		m_lbUPGoldCashLabel1 = transform.FindChild("Possible").FindChild("GoldCashLabel").GetComponent<UILabel>();
		m_lbUPGoldCashLabel2 = transform.FindChild("Impossible").FindChild("GoldCashLabel").GetComponent<UILabel>();
	
		m_UpgradeButton = transform.FindChild("BuildUpButton");
		
		m_UpgradeEffectPanel = transform.FindChild ("UpgradeEffectPanel").transform;
		m_spUpgradeTool = m_UpgradeEffectPanel.FindChild("ToolIcon").GetComponent<UI2DSprite>();
		m_spUpgradeGrade = m_UpgradeEffectPanel.FindChild("Grade").GetComponent<UI2DSprite>();
		m_lbUpgradeGrade = m_UpgradeEffectPanel.FindChild("Grade").FindChild("Label").GetComponent<UILabel>();

		m_objEffectTool = m_UpgradeEffectPanel.FindChild("EffectTool").gameObject;
		m_objEffect_start = m_UpgradeEffectPanel.FindChild("fxUpgradeTooleffect").gameObject;
		m_objEffect_end = m_UpgradeEffectPanel.FindChild("fxUpgradeTooleffect_end").gameObject;
		m_SuccessMessage = m_UpgradeEffectPanel.FindChild("SuccessMessage");
		
		m_objAfterBuildup_BackShine = transform.FindChild("After_BuildUpToolSlot").FindChild("BackShine").gameObject;
	}
	
	/// <summary>
	/// Every enable starts with all upgrade effects and the back shine hidden.
	/// </summary>
	void OnEnable () {
		m_objEffectTool.SetActive (false);
		m_objEffect_start.SetActive (false);
		m_objEffect_end.SetActive (false);
		m_SuccessMessage.gameObject.SetActive (false);
		m_objAfterBuildup_BackShine.SetActive (false);		
	}
	
	public void Refresh() {
		// Parks the effect panel at y 1500, the same place CoUpgradeItem moves it when it
		// finishes; while the effect plays it sits at y 130.
		m_UpgradeEffectPanel.localPosition = new Vector3(00f, 1500f, 0f);
		m_objEffect_start.SetActive (false);
		m_objEffect_end.SetActive (false);
		m_SuccessMessage.gameObject.SetActive (false);
		m_objEffectTool.SetActive (false);
		m_objAfterBuildup_BackShine.SetActive (false);	
	}
	
	/// <summary>
	/// Sets the yes/no panel's texts and waits for the answer, then restores the shown panels
	/// before acting on that answer.
	/// </summary>
	IEnumerator CoUpgradeButton() {
		
		CLobbyManager.THIS.IYesNoPanel.Title = Localization.Get( "Upgrade" );
		CLobbyManager.THIS.IYesNoPanel.Message = Localization.Get( "UpgradeNow" );
		CLobbyManager.THIS.MenuMode = true;
		yield return StartCoroutine( CCoFuncEx.CoShowYesNoPanel( CLobbyManager.THIS.IYesNoPanel ) );
		
		CLobbyManager.THIS.RefreshShowPanel();
		
		// Only a yes answer starts the upgrade, and the panel is brought forward first so the
		// effect draws above other panels.
		if( CLobbyManager.THIS.IYesNoPanel.Result )
		{
			NGUITools.BringForward(this.gameObject);

			// CoUpgradeItem is started but not awaited, so this coroutine ends straight away.
			StartCoroutine( CoUpgradeItem() );
		}
	}
	
	public void OnUpgradeButton() {
		StartCoroutine( CoUpgradeButton () );
	}
	
	/// <summary>
	/// Plays the upgrade animation while the server request is in flight, then waits for the
	/// request to end. It then reports a failure or plays the success sequence, and closes the
	/// panel in either case.
	/// </summary>
	IEnumerator CoUpgradeItem() {
		
		// The tutorial passes 99 as the second argument instead of 0. The request coroutine is
		// started but not yielded, so the animation below runs alongside it.
		if( TutorialMode )
		{
			StartCoroutine( CServerManager.Instance.CoItemUpgrade( SelectedItemIndex, 99 ) );
		}
		else
		{
			StartCoroutine(CServerManager.Instance.CoItemUpgrade( SelectedItemIndex, 0 ));

		}
		
		// 업그레이드 하기 이펙트
		m_spUpgradeTool.sprite2D = m_spCurToolIcon.sprite2D;
		// Moves the effect panel from its parked y 1500 into view at y 130.
		m_UpgradeEffectPanel.transform.localPosition = new Vector3(00f, 130, 0f);
		m_objEffect_start.SetActive (true);
		
		// The timed steps from here to the end of the start effect add up to 2.4 seconds, with the
		// upgrade sound played three times.
		yield return new WaitForSeconds (0.4f);

		m_objEffectTool.SetActive (true);
		
		yield return new WaitForSeconds (0.3f);
		
		CLobbyManager.THIS.PlaySound_ToolUpgrade();
		
		yield return new WaitForSeconds (0.55f);
		
		CLobbyManager.THIS.PlaySound_ToolUpgrade();
		
		yield return new WaitForSeconds (0.55f);
		
		CLobbyManager.THIS.PlaySound_ToolUpgrade();
		
		yield return new WaitForSeconds (0.4f);
		
		m_objEffectTool.SetActive (false);
		
		yield return new WaitForSeconds (0.2f);
		
		m_objEffect_start.SetActive (false);
		
		CLobbyManager.THIS.PlaySound_ToolUpgrade_Effect ();
		
		// If the request is still running after the animation, a loading indicator is shown. The
		// loop then polls every 0.1 seconds for at most 100 rounds, about 10 seconds.
		if( CServerManager.Instance.OnItemUpgrade )
		{
			CLobbyManager.THIS.ShowLoadingProgress( true );
			
			int iTimeOut = 0;
			while( iTimeOut < 100 && CServerManager.Instance.OnItemUpgrade )
			{
				yield return new WaitForSeconds(0.1f);
				++iTimeOut;
			}
			
			CLobbyManager.THIS.ShowLoadingProgress( false );
		}

		// If the upgrade failed while OnItemUpgrade is still set, the poll ran out and a network
		// error is shown. Otherwise the server answered, and the not-enough-gold-or-diamond
		// message is shown.
		if( !CServerManager.Instance.ItemUpgradeResult )
		{
			if( CServerManager.Instance.OnItemUpgrade )
			{
				CLobbyManager.THIS.IOkPanel.Title = Localization.Get( "FailedtoUpgrade" );
				CLobbyManager.THIS.IOkPanel.Message = Localization.Get( "NetworkError" );
			}
			else
			{
				CLobbyManager.THIS.IOkPanel.Title = Localization.Get( "FailedtoUpgrade" );
				CLobbyManager.THIS.IOkPanel.Message = Localization.Get( "FailedtoUpgradeNotEnoughGoldDiamond" );
			}
			yield return StartCoroutine( CCoFuncEx.CoShowOkPanel( CLobbyManager.THIS.IOkPanel ) );
		}
		else
		{
			yield return new WaitForSeconds (0.3f);

			m_objEffect_end.SetActive (true);
			m_SuccessMessage.gameObject.SetActive (true);
			// The effect's grade badge and icon switch to the upgraded rank and to the
			// after-upgrade sprite that SelectedItemInfo set.
			CLobbyManager.THIS.SetItemGradeBG (m_spUpgradeGrade, m_lbUpgradeGrade, m_UpgradeItem.itemRank);
			
			m_spUpgradeTool.sprite2D = m_spUPToolIcon.sprite2D;

			yield return new WaitForSeconds (1.5f);

			m_objEffect_end.SetActive (false);
			
			CLobbyManager.THIS.PlaySound_ToolUpgrade_Success();
			
			m_objAfterBuildup_BackShine.SetActive (true);
			m_objAfterBuildup_BackShine.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			yield return new WaitForSeconds (0.6f);

			m_UpgradeEffectPanel.transform.localPosition = new Vector3(00f, 1500f, 0f);

			// Opens the tool info panel on the same inventory index, so it shows the upgraded
			// item.
			CLobbyManager.THIS.IToolInfoPanel.SelectedItemIndex = SelectedItemIndex;
			CLobbyManager.THIS.ReqShowPanel (CLobbyManager.THIS.IToolInfoPanel.gameObject, true, true);
			
			CLobbyManager.THIS.UpdateUserInfo(); // IGM-2244	업그레이드 진행시 Floating Combo Point가 비정상적인 타이밍에 생성
			
			// The inventory and open-level panels are refreshed only when they exist and are
			// active, so they show the new item data.
			if(CLobbyManager.THIS.m_CInventoryPanel != null && CLobbyManager.THIS.m_CInventoryPanel.gameObject.activeSelf)
			{
				CLobbyManager.THIS.m_CInventoryPanel.Refresh();
			}
			
			if(CLobbyManager.THIS.m_COpenLevelPanel != null && CLobbyManager.THIS.m_COpenLevelPanel.gameObject.activeSelf)
			{
				CLobbyManager.THIS.m_COpenLevelPanel.Refresh();
				CLobbyManager.THIS.m_COpenLevelPanel.DoReady();
			}
			
			yield return new WaitForSeconds (0.6f);
		}
		
		// Reached after both failure and success, and hides this panel.
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, true );
	}

	/// <summary>
	/// Opens the gold market panel through the lobby manager.
	/// </summary>
	public void OnGoldChargeButton() {
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IGoldMarketPanel.gameObject, true);
	}
	
	public void OnCancel() {
		CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IUpgradePanel.gameObject, false);
	}

	/// <summary>
	/// Switches between two opposite states: when possible, the upgrade button and the Possible
	/// group show; otherwise the gold purchase button and the Impossible group show.
	/// </summary>
	public void SetPossible(bool bPossible)
	{
		m_Possible = bPossible;
		m_UpgradeButton.gameObject.SetActive( bPossible );
		m_PurchaseGoldButton.gameObject.SetActive( !bPossible );
		
		m_spPossible.gameObject.SetActive( bPossible );
		m_spImpossible.gameObject.SetActive( !bPossible );
	}
}
