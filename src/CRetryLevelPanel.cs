/*
 * Shows the current level number, the player's stars and the booster slots, with buttons to replay
 * the level or return to the lobby. Refresh activates the panel and refreshes the inventory. It
 * then fills the level number and stars from CLevelManager's level data and CUserInfo.
 * RefreshBoosterInfo reloads the five booster slots, and ShowBoosterMessage fills the booster
 * description label.
 */
using UnityEngine;

public class CRetryLevelPanel : MonoBehaviour
{
	UILabel		m_lbLevelNo;
	
	Transform m_MissionView;
	UILabel	m_BoosterText;

	Transform m_Star1;
	Transform m_Star1_On;
	
	Transform m_Star2;
	Transform m_Star2_On;
	
	Transform m_Star3;
	Transform m_Star3_On;
	
	public int StarCount
	{
		set
		{
			// A value from 1 to 3 lights that many stars, in order. For example, 2 turns on stars
			// 1 and 2 and turns off star 3. Any other value, such as 0, a negative or 4, turns all
			// three off.
			switch(value)
			{
			case 1:
				m_Star1_On.gameObject.SetActive(true);
				m_Star2_On.gameObject.SetActive(false);
				m_Star3_On.gameObject.SetActive(false);
				break;
			case 2:
				m_Star1_On.gameObject.SetActive(true);
				m_Star2_On.gameObject.SetActive(true);
				m_Star3_On.gameObject.SetActive(false);
				break;
			case 3:
				m_Star1_On.gameObject.SetActive(true);
				m_Star2_On.gameObject.SetActive(true);
				m_Star3_On.gameObject.SetActive(true);
				break;
			default:
				m_Star1_On.gameObject.SetActive(false);
				m_Star2_On.gameObject.SetActive(false);
				m_Star3_On.gameObject.SetActive(false);
				break;
			}
		}	
	}
	
	int		m_iLevelNo;
	public	int LevelNo
	{
		get {return m_iLevelNo;}
		set
		{
			m_iLevelNo = value;
			m_lbLevelNo.text = m_iLevelNo.ToString();
		}
	}
	
	void	Awake()
	{
		m_lbLevelNo = transform.FindChild("TitleBar").FindChild("LevelNo").GetComponent<UILabel>();

		
		m_MissionView = transform.FindChild("BG2").FindChild("MissionView");
		
		
		m_Star1 = transform.FindChild("Star1");
		// Each star's lit sprite is a child with the same name as its parent star.
		m_Star1_On = m_Star1.FindChild("Star1");
		
		m_Star2 = transform.FindChild("Star2");
		m_Star2_On = m_Star2.FindChild("Star2");
		
		m_Star3 = transform.FindChild("Star3");
		m_Star3_On = m_Star3.FindChild("Star3");

		m_BoosterText = m_MissionView.FindChild("NormalMode").FindChild("BoosterText").FindChild("Label").GetComponent<UILabel>();
	}
	
	public void Refresh()
	{
		// Activating an object that has never been active runs its Awake, so the cached labels and
		// stars exist before Refresh writes to them.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		
		CInventory.Instance.Refresh(false);
		
		// Without level data, the inventory is still refreshed, but the level number and stars
		// keep their earlier values.
		if (CLevelManager.Instance.m_LevelData == null)
		{
			return;
		}
		
		LevelNo = CLevelManager.Instance.m_LevelData.level;
		
		StarCount = CUserInfo.Instance.GetLevelStarCount(LevelNo);
	}
	
	public void RefreshBoosterInfo()
	{
		// 각 슬롯 갱신
		m_MissionView.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot1").GetComponent<CBoosterSlot_Level>().LoadSlotInfo();
		m_MissionView.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot2").GetComponent<CBoosterSlot_Level>().LoadSlotInfo();
		m_MissionView.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot3").GetComponent<CBoosterSlot_Level>().LoadSlotInfo();
		m_MissionView.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot4").GetComponent<CBoosterSlot_Level>().LoadSlotInfo();
		m_MissionView.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot5").GetComponent<CBoosterSlot_Level>().LoadSlotInfo();
	}

	void Start ()
	{
		// Start runs once, on the first activation, and blanks the booster text. After that only
		// ShowBoosterMessage changes it.
		m_BoosterText.text = string.Empty;
	}
	
	public void OnOk()
	{
		// OK re-enters the level with the Level status, while Cancel goes to the Lobby. Both pass
		// a result of 0.
		CGameManager.THIS.QuitLevel(CConfigEx.eGameStauts.Level, 0);
	}

	public void OnCancel()
	{
		CGameManager.THIS.QuitLevel(CConfigEx.eGameStauts.Lobby, 0);
	}
	
	public void ShowBoosterMessage(CBoardManager.eItemId BoosterId)
	{
		m_BoosterText.text = CInventory.Instance.BoosterTxt(BoosterId);
	}
}
