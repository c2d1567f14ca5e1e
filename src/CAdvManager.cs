/*
 * Picks ad reward types and collects ad reward entries for server updates through a singleton
 * component that persists across scenes. GetRewardType rolls a random reward and vetoes it using
 * user state and the time since the last ad, which Awake and ShowAdv record;
 * AppendServerUpdateData serializes the static reward list into an outgoing JSON object, and
 * ClearServerUpdateData empties it.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonOrg;
using Newtonsoft.Json;

public class CBonusInfo
{
	public int iID;
	public int iFloorNo;
	public int iBonusType;
	public int iX;
	public int iY;
	public bool bUsed;
}

public class CAdvManager : MonoBehaviour {
  public static GameObject m_Owner;

  private static CAdvManager m_Instance;
  /// <summary>
  /// On first access the getter creates a GameObject carrying the component and marks it
  /// DontDestroyOnLoad.
  /// </summary>
  public static CAdvManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
        GameObject container = new GameObject();
				m_Instance = container.AddComponent(typeof(CAdvManager)) as CAdvManager;
        container.name = "(singleton) " + typeof(CAdvManager).ToString();
				DontDestroyOnLoad(container);
			}
			
			return m_Instance;
		}
	}

  public CAdvManager()
  {
		if(null != m_Instance)
		{
			return;
		}
		m_Instance = this;
  }

  public static Dictionary<int, CBonusInfo> m_mapBonusInfo = new Dictionary<int, CBonusInfo>();
  public static List<string> m_RewardList = new List<string>();
  
  private float m_fLastAdvTime;
  

  public void InitManager()
  {
  }

  void Awake()
  {
    m_fLastAdvTime = Time.realtimeSinceStartup;
  }

  public void ShowAdv(string zoneId) {
    m_fLastAdvTime = Time.realtimeSinceStartup;
  }

  public int GetRewardType()
  {
    int iRewardType = 0;

    // Random.Range with ints excludes the upper bound, so r is 0 to 9: 0–1 (20%) offer type 1, 2–4
    // (30%) offer type 2, and 5–9 return 0.
    int r = Random.Range(0, 10);
    switch (r)
    {
    case 0:
    case 1:
      iRewardType = 1;
      if (CUserInfo.Instance.HeartCount > 4)
      {
        // heart is full
        iRewardType = 0;
      }
      break;
    
    case 2:
    case 3:
    case 4:
      iRewardType = 2;
      
      float fCurTime = Time.realtimeSinceStartup;
      float fGap = fCurTime - m_fLastAdvTime;
      // Type 2 needs at least level 10 completed and 180 seconds since Awake or the last ShowAdv;
      // for example, a gap of 120 seconds gives 0.
      if (10 > CUserInfo.Instance.LastCompleteLevelNo
        || 180.0f > fGap)
      {			
        iRewardType = 0;
      }
      break;
    }

    return iRewardType;
  }

  public void AppendServerUpdateData(ref JsonObject jo)
  {
    if (null == jo)
      return;

    // 광고 보상 정보 수집.
    if (null != m_RewardList && m_RewardList.Count > 0)
    {
      jo.Put("rewardInfo", JsonConvert.SerializeObject(m_RewardList));
    }
  }

  public void ClearServerUpdateData()
  {
    m_RewardList.Clear();
  }
}
