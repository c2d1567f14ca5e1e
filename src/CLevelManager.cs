/*
 * Persistent singleton that loads lobby and level definitions from JSON text assets, caches them
 * by id and exposes the open level's grids, blocks and mission targets. Assets are fetched through
 * CAssetBundleManager only on a cache miss, and IsLevelAvailable fills the same level cache that
 * LoadLevel reads. ReqLevelStart then spends a heart for the level that LoadLevel recorded in
 * CUserInfo.
 */
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;

public class CLevelManager : MonoBehaviour {

    private static CLevelManager m_Instance;
    
    public int m_iOpenLobbyId;
    public CLobbyData m_LobbyData;

    public CLevelData m_LevelData;

    public int m_iOpenLevelNo;
    public int m_iLevelNo;
    public string MissionName = "x";
    public string IconName = string.Empty;
    public int MissionTargetCount;
    public int ItemTargetCount;
    public bool IsCompletedLevel;

    public Dictionary<int, CLobbyData> m_mapLobbyData;
    public Dictionary<int, CLevelData> m_mapLevelData;
    public Dictionary<string, CMission> m_mapMissions;
    public Dictionary<int, CGridInfo> m_mapGridInfo;
    public Dictionary<int, CBlockInfo> m_mapBlockInfo;

    /// <summary>
    /// Only the first instance created registers itself and allocates the maps and the completion
    /// result; any later one returns early and leaves them null.
    /// </summary>
    public CLevelManager()
    {
        if (null != m_Instance)
            return;
        m_Instance = this;

        m_mapLobbyData = new Dictionary<int, CLobbyData>();
        m_mapLevelData = new Dictionary<int, CLevelData>();
        m_mapMissions = new Dictionary<string, CMission>();

        m_mapGridInfo = new Dictionary<int, CGridInfo>();
        m_mapBlockInfo = new Dictionary<int, CBlockInfo>();

        m_LevelCompleteRes = new CLevelCompleteRes();
        m_LevelCompleteRes.items = new List<CUserItem>();
    }
  
    public static CLevelManager Instance
    {
        get {
            if (null == m_Instance)
            {
                GameObject obj = new GameObject();
                m_Instance = obj.AddComponent<CLevelManager>();
                obj.name = "(singleton) " + typeof(CLevelManager).ToString();
                DontDestroyOnLoad(obj);
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Resets only per-level state; the lobby and level caches survive, so a cached id is never
    /// parsed again.
    /// </summary>
    void ClearAll()
    {
        m_iOpenLevelNo = 0;
        m_iLevelNo = 0;
        MissionTargetCount = 0;
        MissionName = "x";
        IconName = string.Empty;
        ItemTargetCount = 0;
        m_LevelData = null;

        m_mapMissions.Clear();
        m_mapGridInfo.Clear();
        m_mapBlockInfo.Clear();
    }

    
    public void DoLoadLobby(int iLobbyId)
    {
        if (iLobbyId == m_iOpenLobbyId)
            return;
        // The id is recorded before loading, so a missing asset leaves m_LobbyData null and is not
        // retried for the same id.
        m_iOpenLobbyId = iLobbyId;

        if (m_mapLobbyData.ContainsKey(iLobbyId)) {
            m_LobbyData = m_mapLobbyData[iLobbyId];
        } else if (m_mapLobbyData.TryGetValue(iLobbyId, out m_LobbyData) == false) {
            // The asset name pads the id to three digits, e.g. lobby 5 becomes gpt_lobby005.
            string levelname = "gpt_lobby" + iLobbyId.ToString("D3");
            TextAsset textAsset = CAssetBundleManager.GetTextAsset(levelname);
            if (null != textAsset) {
                m_LobbyData = JsonConvert.DeserializeObject<CLobbyData>(textAsset.text);
                Instance.m_mapLobbyData.Add(iLobbyId, m_LobbyData);
            }
        }
    }
    
    public bool IsLevelAvailable(int iLobbyId, int iLevelNo)
    {
        // Level 0 skips the open-level shortcut and, unlike in LoadLevel, is not mapped to 101
        // here.
        if (iLevelNo != 0)
        {
            if (iLevelNo == m_iOpenLevelNo)
                return true;
        }

        if (m_mapLevelData.ContainsKey(iLevelNo)) {
            return true;
        } else {
            string levelname = "gpt_l" + iLevelNo.ToString("D3");

            TextAsset textAsset = CAssetBundleManager.GetTextAsset(levelname);
            if (null != textAsset) {
                // Any parse or insert exception is swallowed and reported as false; a successful
                // parse is cached for LoadLevel.
                try {
                    CLevelData levelData = JsonConvert.DeserializeObject<CLevelData>(textAsset.text);
                    Instance.m_mapLevelData.Add(iLevelNo, levelData);
                    return true;
                } catch {
                }
            }
        }
        
        return false;
    }
    public bool LoadLevel(int iLobbyId, int iLevelNo)
    {
        //Upgrade시 첫번째 스테이지 접속 처리를 위해
        if (CUserInfo.Instance.LastCompleteLevelNo >= (0 == iLevelNo ? 101 : iLevelNo))
        {
            IsCompletedLevel = true; 
        }
        else
        {
            IsCompletedLevel = false;
        }

        if (iLevelNo != 0)
        {
            if (iLevelNo == m_iOpenLevelNo)
                return true;
        }
                
        ClearAll();

        if (iLevelNo == 0)
            iLevelNo = 101;
        CUserInfo.Instance.LobbyId = iLobbyId;
        CUserInfo.Instance.LevelNo = iLevelNo;

        if (m_mapLevelData.ContainsKey(iLevelNo)) {
            m_LevelData = m_mapLevelData[iLevelNo];
        } else {
            string levelname = "gpt_l" + iLevelNo.ToString("D3");

            TextAsset textAsset = CAssetBundleManager.GetTextAsset(levelname);
            if (null != textAsset) {
                m_LevelData = JsonConvert.DeserializeObject<CLevelData>(textAsset.text);
                Instance.m_mapLevelData.Add(iLevelNo, m_LevelData);
            }
        }
         
        // m_iOpenLevelNo later takes this level field from the data rather than the requested
        // number, so the shortcut above matches on the data's own level.
        m_iLevelNo = m_LevelData.level;
       
        // Dictionary.Add throws on a repeated gridId or blockId, so ids within one level must be
        // unique.
        for (int i = 0; i < m_LevelData.gridInfo.Count; ++i) {
            m_mapGridInfo.Add(m_LevelData.gridInfo[i].gridId, m_LevelData.gridInfo[i]);
        }

        for (int i = 0; i < m_LevelData.blockInfo.Count; ++i) {
            m_mapBlockInfo.Add(m_LevelData.blockInfo[i].blockId, m_LevelData.blockInfo[i]);
        } 
               
        // The first mission supplies the name, target and icon shown for the level; an empty icon
        // falls back to the mission name.
        if(0 < m_LevelData.missions.Count)
		{
			MissionName		= m_LevelData.missions[0].name; 
			MissionTargetCount	= m_LevelData.missions[0].target;
            IconName = m_LevelData.missions[0].icon;
            if ((string.IsNullOrEmpty(IconName)) == true)
            {
                IconName = MissionName; 
            }
        }
				
		// A second mission counts only when it is named item; otherwise ItemTargetCount stays 0
		// from ClearAll.
		if(1 < m_LevelData.missions.Count)
		{
			if("item" == m_LevelData.missions[1].name)
				ItemTargetCount = m_LevelData.missions[1].target;
		}
				
		m_iOpenLevelNo = m_iLevelNo;
		return true;
    }
    public bool ReqLevelStart()
    {
        // Spends one heart, e.g. 3 becomes 2, and records the LevelNo set by LoadLevel as the last
        // opened level; with no hearts nothing changes and false is returned.
        if (0 < CUserInfo.Instance.HeartCount)
        {
            --CUserInfo.Instance.HeartCount;
            CUserInfo.Instance.LastOpenLevelNo = CUserInfo.Instance.LevelNo;
            return true;
        }
        return false;
    }

		public CLevelCompleteRes m_LevelCompleteRes;
}
