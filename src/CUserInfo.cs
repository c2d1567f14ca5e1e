/*
 * Holds the signed-in player's profile as a lazily created singleton: currency, hearts, rank,
 * level progress, reward floor and lobby flag. UpdateUserInfo takes a server reply and copies each
 * section that is present into these fields and into the inventory, costume and friend managers.
 * Sections that are absent are left untouched. The rank table loaded by LoadUserRankData has to be
 * in place before a reply carrying UserInfo arrives, because RefreshUserRank reads it. Local
 * changes to the reward floor and lobby flag are tracked against the server copy, written out by
 * AppendServerUpdateData and settled by ClearServerUpdateData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using KiiCorp.Cloud.Storage;
using JsonOrg;

using SampleClassLibrary;

public class CUserInfo
{
    public enum eLoginMode
    {
        Guest,
        Facebook,
        Kakao
    }

    /// <summary>
    /// Set true by UpdateUserInfo when the server's UserInfo carries BFI, or BFI50 for the next
    /// flag; nothing in this class sets them back to false.
    /// </summary>
    public bool BestFriendSendComplete = false;
    public bool BestFriendSendComplete50 = false;

    public bool Initialized = false;

    long c_lHeartRechargeTerm = 1800000;                                // 30 min.

    /// <summary>
    /// Real-time stamp of the last accepted Refresh; 0 means none has passed yet, which lets the
    /// first call through.
    /// </summary>
    float m_timeRefresh = 0f;

    private static DateTime JanFirst1970 = new DateTime(1970, 1, 1);
    /// <summary>
    /// Milliseconds since the Unix epoch in UTC. Adding 0.5 before the cast rounds to the nearest
    /// millisecond instead of truncating, e.g. 1234.6 ms gives 1235.
    /// </summary>
    public static long getTime()
    {
        return (long)(((System.DateTime.UtcNow - JanFirst1970).TotalMilliseconds) + 0.5);
    }

    /// <summary>
    /// Both are created together with the instance on the first access to Instance.
    /// </summary>
    private static JsonObject mapJsonObj = null;
    private static JsonObject itemJsonObj = null;

    int m_Gold;
    int m_Diamond;

    int m_iCompleteLevelNo;

    int m_iLastOpenLevelNo;

    int m_Heartp;                           // 생명 포인트
    int m_HeartTime;                        // 하트 차는 속도

    /// <summary>
    /// Server clock taken from the reply's date field, parsed as a whole number and also passed to
    /// CServerManager.TimeCalc.
    /// </summary>
    long m_ServerTime;

    string m_strLevelName;

    /// <summary>
    /// Maps a level number to its best score and stars; rebuilt from scratch on each reply that has
    /// LevelInfo.
    /// </summary>
    public Dictionary<int, CLevelCompleteInfo> m_mapLevelCompleteInfo;

    /// <summary>
    /// Returns 0 when the map is null, the level has no entry, or the entry is null, so callers
    /// need no checks; e.g. an unplayed level 7 gives 0 stars.
    /// </summary>
    public int GetLevelStarCount(int iLevelNo)
    {
        int iResult = 0;

        if( null != m_mapLevelCompleteInfo )
        {
            if( m_mapLevelCompleteInfo.ContainsKey( iLevelNo ) )
            {
                if( null != m_mapLevelCompleteInfo[ iLevelNo ] )
                {
                    iResult = m_mapLevelCompleteInfo[ iLevelNo ].starCount;
                }
            }
        }

        return iResult;
    }

    /// <summary>
    /// Created in the constructor, with head, body and bag ids all set to 0 by LoadCustomSkinInfo.
    /// </summary>
    public CCustomSkinInfo m_CustomSkinInfo;

    int m_iHeartCount;
    int m_iEnergyPointMax;

        	static UserFields userFields = null;

    string m_UserId;

    string m_KakaoID;

    public string UserId
    {
        get { return m_UserId; }
        set { m_UserId = value; }
    }

    public string KakaoID
    {
        get { return m_KakaoID; }
        set { m_KakaoID = value; }
    }

    string m_LoginName;
    string m_DisplayName;
    string m_FirstName;
    string m_Email;
    string m_PhoneNumber;
    string m_Country;
    string m_Password;

    // Rank system
    public CUserRankData m_UserRankData;
    public Dictionary<int, CRankInfo> m_mapRankInfo;

    int m_iUserItemDataId = 1;           // 0:에러 1 : original data , 2:edit data
    string m_strUserItemData;

    public int UserItemDataId
    {
        get { return m_iUserItemDataId; }
        set { m_iUserItemDataId = value; }
    }

    /// <summary>
    /// Backed by a file in the persistent data path rather than by memory. Every get reads the file
    /// again and gives an empty string when the file does not exist. Every set overwrites the whole
    /// file, so a stored value survives into later sessions.
    /// </summary>
    public string UserItemData
    {
        get 
        {
            string strPath = Application.persistentDataPath + "/gpt_UserItemData.JSON";
            Debug.Log(strPath);

            if (System.IO.File.Exists(strPath))
            {
                m_strUserItemData = System.IO.File.ReadAllText(strPath);
            }
            else
            {
                m_strUserItemData = string.Empty;
            }

            return m_strUserItemData; 
        }
        set 
        { 
            m_strUserItemData = value;
            string strPath = Application.persistentDataPath + "/gpt_UserItemData.JSON";
            
            System.IO.File.WriteAllText(strPath, m_strUserItemData);
        }
    }

    // 레벨 패키지 정보
    public JsonObject m_Levels;


    public List<CMessage> m_UserMessage;

    /// <summary>
    /// Same field that the LoginMode property wraps.
    /// </summary>
    public eLoginMode m_eLoginMode = eLoginMode.Guest;
    public int m_iBonusGold = 0;
    public int m_iBonusDiamond = 0;
    public bool m_bHasBonusCostume = false;

    Sprite m_picture;


    int m_iLobbyId;

    int m_iLevelNo;

    int m_iLastCompleteLevelNo;
    /// <summary>
    /// -1 marks a value not captured yet in this session.
    /// </summary>
    int m_iLastCompleteLevelNo_OnStart = -1;

    public int LastOpenFloorNo;
    public int m_iLastOpenFloorNo_OnStart;

    int m_iRewardFloorNo;

    /// <summary>
    /// Pending copy of the reward floor; while it differs from m_iRewardFloorNo,
    /// AppendServerUpdateData sends it.
    /// </summary>
    int m_iRewardFloor_Update = -1;

    /// <summary>
    /// True once a reply's UserInfo has contained LobbyFlag; while false, a local flag of 1 is sent
    /// to the server.
    /// </summary>
    public bool BLobbyFlag = false;
    int m_iLobbyFlag;

    int m_iUserRankExp;
    public int UserRank_BeforePlay = -1;
    int m_iUserRank;
    int m_iUserRankExpNext;

    int m_iHeartCountMax = 5;

    /// <summary>
    /// Time left until the next heart, written only by UpdateHeartCount.
    /// </summary>
    public long m_lHeartWaitingTime;

    // 0은 기본 모드
    // 1은 하트가 5개 한계까지 10분을 줄 일 때
    // 2는 하트가 5개 한계까지 20분을 줄 일 때
    public int HeartMode = 0;

    // 0은 기본 모드
    // 1은 VIP 2배
    public int EventMode = 0;

    /// <summary>
    /// Unix-epoch milliseconds from which recharge is measured; 0 makes UpdateHeartCount refill to
    /// 5.
    /// </summary>
    long m_lHeartFinalChangeTime;

#region Use This Class as Singleton

        			/// <summary>
        			/// Private, so instances come only through Instance. It registers itself as the
        			/// singleton, creates the empty collections and resets the skin ids.
        			/// </summary>
        			private CUserInfo()
        			{
        				if( null != m_instance )
                                return;
                        else
                                m_instance = this;

						m_mapLevelCompleteInfo = new Dictionary<int, CLevelCompleteInfo>();
						m_mapRankInfo = new Dictionary<int, CRankInfo>();

        				m_Levels = new JsonObject();
                        m_CustomSkinInfo = new CCustomSkinInfo();

						m_UserMessage = new List<CMessage>();

                        LoadCustomSkinInfo();
        			}

					static CUserInfo m_instance = null;

        			/// <summary>
        			/// Logs the outcome of the topic subscription made by ApplicationScopeJoin; a
        			/// null exception means success.
        			/// </summary>
        			static KiiSubscriptionCallback pushSubscribeCallback = (KiiSubscribable target, Exception e) => {
        				if (e == null) {

                            UnityEngine.Debug.Log("ApplicationScopeJoin Succes");
        				} else {
                            UnityEngine.Debug.Log("e : " + e.ToString());
        				}
        			};

        			void LoadCustomSkinInfo()
        			{
        				m_CustomSkinInfo.HeadId = 0;
                        m_CustomSkinInfo.BodyId = 0;
                        m_CustomSkinInfo.BagId = 0;
        			}

        			/// <summary>
        			/// Builds the instance on first access, along with the shared user fields and
        			/// the two JSON objects.
        			/// </summary>
        			public static CUserInfo Instance
        			{
        				get {
        					if( null == m_instance )
        					{
        						m_instance = new CUserInfo();
                                userFields = new UserFields();
                                

        						mapJsonObj = new JsonObject();
                                itemJsonObj = new JsonObject();
                        }

        					return m_instance;
        				}
        			}

        			public eLoginMode LoginMode
        			{
        				get { return m_eLoginMode; }
        				set { m_eLoginMode = value; }
        			}

        			/// <summary>
        			/// Each top-level section is optional and handled independently, so a partial
        			/// reply updates only what it contains; a null argument does nothing.
        			/// </summary>
        			public void UpdateUserInfo(JsonObject joArg)
        			{
        				if( null == joArg )
        					return;

        				if( joArg.Has( "UserInfo" ) )
        				{
                            // Experience is set before RefreshUserRank so the rank comes from the
                            // new value. This needs m_UserRankData already filled by
                            // LoadUserRankData, since RefreshUserRank reads its rankInfo.
                            UserRankExp   = joArg.GetJsonObject("UserInfo").GetInt("UserExp");
                            RefreshUserRank();
                            Gold          = joArg.GetJsonObject("UserInfo").GetInt("Gold");
        					Diamond       = joArg.GetJsonObject("UserInfo").GetInt("Diamond");
        					HeartCount    = joArg.GetJsonObject("UserInfo").GetInt("Heart");
                            // Stored unchanged; UpdateHeartCount later measures recharge from this
                            // time.
                            HeartFinalChangeTime = joArg.GetJsonObject("UserInfo").GetLong("HeartFinalChangeTime");
                            // The RewardFloorNo setter also copies the value into the pending
                            // copy, so a fresh server value leaves nothing to send.
                            RewardFloorNo      = joArg.GetJsonObject("UserInfo").GetInt("RewardFloorNo");

                            if( joArg.GetJsonObject("UserInfo").Has("LobbyFlag") )
                            {
                                BLobbyFlag = true;
                                m_iLobbyFlag = joArg.GetJsonObject("UserInfo").GetInt("LobbyFlag");
                            }

							if(joArg.GetJsonObject("UserInfo").Has("BFI") )
							{
		                        BestFriendSendComplete = true;
	                        }
							
							if(joArg.GetJsonObject("UserInfo").Has("BFI50") )
							{
		                        BestFriendSendComplete50 = true;
	                        }
                        }

        				if( joArg.Has( "date" ) )
        				{
        				    // Int64.Parse throws on a date string that is not a plain integer.
        				    ServerTime = Int64.Parse( joArg.GetString( "date" ) );
        					CServerManager.Instance.TimeCalc( ServerTime );
        				}

        				if( joArg.Has( "LevelInfo" ) )
        				{
        					// Goes through the setter, so the server value is floored at 0 and
        					// capped at the lobby's level count minus 1 when lobby data is loaded.
        					LastCompleteLevelNo = joArg.GetJsonObject("LevelInfo").GetInt("lastComplete");

                        // Only the first LevelInfo of the session fills this. The setter floors at
                        // 0, so once stored the value is never -1 again and later replies skip
                        // this step.
                        if( -1 == LastCompleteLevelNo_OnStart )
                        {
                            LastCompleteLevelNo_OnStart = LastCompleteLevelNo;
                        }

        					LastOpenLevelNo = joArg.GetJsonObject("LevelInfo").GetInt("lastOpen");

                    		m_Levels = joArg.GetJsonObject("LevelInfo");

					// Cleared first so that levels absent from this reply don't keep old scores.
					Instance.m_mapLevelCompleteInfo.Clear();

					// Looks up keys "1" through the entry count of Scores, and adds a level only
					// when its key exists.
					for( int iLevelNo = 1; iLevelNo < joArg.GetJsonObject( "LevelInfo" ).GetJsonObject( "Scores" ).Length()+1; iLevelNo++ )
					{
	        			if( joArg.GetJsonObject( "LevelInfo" ).GetJsonObject( "Scores" ).Has( iLevelNo.ToString() ) )
	    				{
							CLevelCompleteInfo completeInfo = new CLevelCompleteInfo();
							completeInfo.score = joArg.GetJsonObject( "LevelInfo" ).GetJsonObject( "Scores" ).GetJsonObject( iLevelNo.ToString() ).GetInt( "Score" );
							completeInfo.starCount = joArg.GetJsonObject( "LevelInfo" ).GetJsonObject( "Scores" ).GetJsonObject( iLevelNo.ToString() ).GetInt( "Stars" );
							// Each number is visited once after the Clear, so Add never meets a
							// key already present.
							Instance.m_mapLevelCompleteInfo.Add( iLevelNo, completeInfo );
						}
					}
        				}

        				if( joArg.Has( "ItemInfo" ) )
        				{
                            // The inventory is rebuilt wholesale: its size is reset to 15 and all
                            // three collections are emptied before refilling.
                            CInventory.Instance.m_UserItemData.InventorySize = 15;
                            CInventory.Instance.m_UserItemData.Data.Clear();
                            CInventory.Instance.m_UserItemData.BoosterData.Clear();
                            CInventory.Instance.m_UserItemData.mapBoosterData.Clear();

                            for (int iIndex = 0; iIndex < joArg.GetJsonObject("ItemInfo").Length(); iIndex++)
                            {
                                // The key itemInfo holds equipment; every other key in ItemInfo is
                                // a booster whose integer value is its count.
                                if ("itemInfo" == joArg.GetJsonObject("ItemInfo").Names().GetString(iIndex))
                                {
                                    // Equipment entries are keyed "0" to count minus 1, and each
                                    // one is read field by field into a CUserItem.
                                    for (int jIndex = 0; jIndex < joArg.GetJsonObject("ItemInfo").GetJsonObject("itemInfo").Length(); jIndex++)
                                    {
                                        CUserItem newItem = new CUserItem();

                                        newItem.itemIndex = joArg.GetJsonObject("ItemInfo").GetJsonObject("itemInfo").GetJsonObject(jIndex.ToString()).GetInt("itemIndex");
                                        newItem.itemId = joArg.GetJsonObject("ItemInfo").GetJsonObject("itemInfo").GetJsonObject(jIndex.ToString()).GetInt("itemId");
                                        newItem.itemRank = joArg.GetJsonObject("ItemInfo").GetJsonObject("itemInfo").GetJsonObject(jIndex.ToString()).GetInt("itemRank");
                                        newItem.inUse = joArg.GetJsonObject("ItemInfo").GetJsonObject("itemInfo").GetJsonObject(jIndex.ToString()).GetInt("inUse");

                                        newItem.identified = joArg.GetJsonObject("ItemInfo").GetJsonObject("itemInfo").GetJsonObject(jIndex.ToString()).GetInt("identified");

                                        CInventory.Instance.m_UserItemData.Data.Add(newItem);
                                    }
                                }
                                else
                                {
                                    CBoosterItem newBoosterItem = new CBoosterItem();

                                    newBoosterItem.itemName = joArg.GetJsonObject("ItemInfo").Names().GetString(iIndex);
                                    newBoosterItem.piece = joArg.GetJsonObject("ItemInfo").GetInt(newBoosterItem.itemName);
                                    CInventory.Instance.m_UserItemData.BoosterData.Add(newBoosterItem);

                                    // Only boosters whose name maps to a tool id go into
                                    // mapBoosterData; if two names map to the same id, the first
                                    // one is kept.
                                    CBoardManager.eItemId toolId = CBoardManager.GetToolId(newBoosterItem.itemName);
                                    if (CBoardManager.eItemId.eNull != toolId)
                                    {
                                        if (false == CInventory.Instance.m_UserItemData.mapBoosterData.ContainsKey(toolId))
                                        {
                                            CInventory.Instance.m_UserItemData.mapBoosterData.Add(toolId, newBoosterItem);
                                        }
                                    }
                                }
                            }
        				}

        				// Always builds exactly four slots, slot0 to slot3, so all four keys have
        				// to be present.
        				if( joArg.Has( "SlotInfo" ) )
        				{
                            CInventory.Instance.m_ToolSlotData.Data.Clear();
                            CInventory.Instance.m_iOpenSlotCount = 0;

                            for (int iIndex = 0; iIndex < 4; iIndex++)
                            {
                                CToolSlotInfo slot =  new CToolSlotInfo();

                                slot.slotIndex = iIndex;

                                slot.slotOpend = joArg.GetJsonObject("SlotInfo").GetJsonObject("slot" + iIndex.ToString()).GetInt("open");

                                slot.itemIndex = joArg.GetJsonObject("SlotInfo").GetJsonObject("slot" + iIndex.ToString()).GetInt("ItemIndex");
                                slot.itemId = joArg.GetJsonObject("SlotInfo").GetJsonObject("slot" + iIndex.ToString()).GetInt("ItemCode");
                                slot.itemRank = joArg.GetJsonObject("SlotInfo").GetJsonObject("slot" + iIndex.ToString()).GetInt("ItemRank");
                                slot.inUse = joArg.GetJsonObject("SlotInfo").GetJsonObject("slot" + iIndex.ToString()).GetInt("InUse");

                                // For example, if slot0 and slot2 both hold item index 8, slot2 is
                                // left empty, so an item sits in at most one slot. Slots holding
                                // -1 are never compared.
                                if(-1 != slot.itemIndex)
                                {
                                    // 같은 아이템이 이미 다른 슬롯에 장착되어 있으면 장착 아이템 정보 없음으로 바꿈
                                    if( -1 != CInventory.Instance.m_ToolSlotData.Data.FindIndex(x => x.itemIndex == slot.itemIndex) )
                                    {
                                        slot.itemIndex = -1;
                                        slot.itemId = 0;
                                        slot.itemRank = 0;
                                        slot.inUse = 0;
                                    }
                                }

                                CInventory.Instance.m_ToolSlotData.Data.Add(slot);
                                                    
                                // Counts open slots from the raw flag, so an open slot counts even
                                // if its item was cleared above.
                                if (1 == slot.slotOpend)
                                {
                                    CInventory.Instance.m_iOpenSlotCount++;
                                }
                            }

        				}

        				if( joArg.Has( "costumeInfo" ) )
        				{
        					// costumeInfo arrives as a JSON string; Json.NET deserializes it and
        					// the result replaces the costume manager's current costume.
        					CCostumeManager.Instance.m_CharacterCostume = JsonConvert.DeserializeObject<CCharacterCostume>( joArg.GetString("costumeInfo") );
        				}

        				if( joArg.Has( "NPCInfo" ) )
        				{
        					JsonObject NpcJsonObject = joArg.GetJsonObject("NPCInfo");
        					
        					// Friend data is handed to CFriendManager as it is.
        					bool bChangeFriendsInfo = CFriendManager.ProcessReceivedFriendsInfo( NpcJsonObject );
        				}

        				// Bonus values are set only when their key is present and are never
        				// cleared here, so they keep earlier values until other code resets them.
        				if( joArg.Has( "pushResult" ) )
        				{
        					JsonObject pushResultJsonObject = joArg.GetJsonObject("pushResult");
        					
        					if( pushResultJsonObject.Has( "Gold" ) )
        					{
        						m_iBonusGold = pushResultJsonObject.GetInt("Gold");
        					}
        					if( pushResultJsonObject.Has( "Diamond" ) )
        					{
        						m_iBonusDiamond = pushResultJsonObject.GetInt("Diamond");
        					}
        					if( pushResultJsonObject.Has( "Costume" ) )
        					{
        						m_bHasBonusCostume = true;
        					}
        				}
        			}

        			public bool Refresh(bool bForce = false)
        			{
                        float timeElapse = Time.realtimeSinceStartup - m_timeRefresh;

                        // Throttles refreshes to one per 10 seconds of real time. The first call
                        // (m_timeRefresh == 0) and bForce always pass.
                        if (!bForce && m_timeRefresh != 0 && (10.0f > timeElapse))
                            return false;

        				// The stamp is taken only when a call passes, so rejected calls don't push
        				// the next allowed time back.
        				m_timeRefresh = Time.realtimeSinceStartup;

        				return true;
        			}

#endregion

        			/// <summary>
        			/// Reads the rank table text asset with Json.NET and indexes it by rank. If the
        			/// asset is missing, it returns early with nothing loaded.
        			/// </summary>
        			public void LoadUserRankData()
        			{
        				string strResourcePath = "gpt_userRank";

						TextAsset assetRankData = CAssetBundleManager.GetTextAsset(strResourcePath);

						if (null == assetRankData)
						{
							return;
						}

						m_UserRankData = JsonConvert.DeserializeObject<CUserRankData>(assetRankData.text);
						
						for( int iIndex = 0; iIndex < m_UserRankData.rankInfo.Count; iIndex++ )
						{
							// Dictionary.Add throws on a rank already present, so the table needs
							// unique ranks and this can run only once per instance.
							m_mapRankInfo.Add( m_UserRankData.rankInfo[iIndex].rank, m_UserRankData.rankInfo[iIndex] );
						}
        			}

        			/// <summary>
        			/// Subscribes the current Kii user to the PushAllUser topic, and the result
        			/// arrives in pushSubscribeCallback. KiiUser.CurrentUser has to be logged in
        			/// first.
        			/// </summary>
        			public void ApplicationScopeJoin()
        			{
        				string topicName = "PushAllUser";
        				KiiTopic topic = Kii.Topic (topicName);
        				KiiUser currentUser = KiiUser.CurrentUser;
        				KiiPushSubscription pushSub = currentUser.PushSubscription;
        				pushSub.Subscribe (topic, pushSubscribeCallback);
        			}

        			public Sprite Picture
        			{
        				set { m_picture = value; }
        				get { return m_picture; }
        			}

        			public int Gold
        			{
						set { m_Gold = value; }
						get { return m_Gold; }
        			}

        			public int Diamond
        			{
						set { m_Diamond = value; }
						get { return m_Diamond; }
        			}

        			public int EnergyPointMax
        			{
						set { m_iEnergyPointMax = value; }
						get { return m_iEnergyPointMax; }
        			}


        			public int LobbyId
        			{
        				set { m_iLobbyId = value; }
        				get { return m_iLobbyId; }
        			}

        			public int LevelNo
        			{
        				set { m_iLevelNo = value; }
        				get { return m_iLevelNo; }
        			}

                    /// <summary>
                    /// Stores the value and raises LastCompleteLevelNo only when the new value is
                    /// higher; e.g. completing 8 after 10 keeps 10.
                    /// </summary>
                    public int CompleteLevelNo
                    {
                        set {
                            m_iCompleteLevelNo = value;
							if( LastCompleteLevelNo < m_iCompleteLevelNo )
								LastCompleteLevelNo = m_iCompleteLevelNo;
                            }
                        get { return m_iCompleteLevelNo; }
                    }

        			public int LastOpenLevelNo
        			{
        				set { m_iLastOpenLevelNo = value; }
        				// The getter can rewrite the stored value. When it is 0 or above
        				// LastCompleteLevelNo, and that number is positive, it snaps to
        				// LastCompleteLevelNo; e.g. stored 12 with last complete 10 returns and
        				// keeps 10. With last complete 0 the stored value is returned as it is.
        				get { 
        					if( 0 == m_iLastOpenLevelNo || (LastCompleteLevelNo < m_iLastOpenLevelNo) )
        					{
        						if( 0 < LastCompleteLevelNo )
        						{
        							m_iLastOpenLevelNo = LastCompleteLevelNo;
        						}
        					}

        					return m_iLastOpenLevelNo; 
        				}
        			}

        			public int LastCompleteLevelNo
        			{
        				set { 
        					// Floors at 0, then caps at levelCount - 1 when the level manager and
        					// its lobby data exist; e.g. with levelCount 50, 60 becomes 49 and -3
        					// becomes 0. Without lobby data only the floor applies.
        					int tempValue = 0 < value ? value : 0;
							if( null != CLevelManager.Instance && CLevelManager.Instance.m_LobbyData != null && tempValue > CLevelManager.Instance.m_LobbyData.levelCount - 1 )
								tempValue = CLevelManager.Instance.m_LobbyData.levelCount - 1;

        					m_iLastCompleteLevelNo = tempValue;
        				}
        				get { return m_iLastCompleteLevelNo; }
        			}

        			public int LastCompleteLevelNo_OnStart
        			{
        				set { m_iLastCompleteLevelNo_OnStart = 0 < value ? value : 0; }
        				get { return m_iLastCompleteLevelNo_OnStart; }
        			}

                /// <summary>
                /// Like the setters around it, this turns negative values into 0.
                /// </summary>
                public int LastOpenFloorNo_OnStart
                {
                    set { m_iLastOpenFloorNo_OnStart = 0 < value ? value : 0; }
                    get { return m_iLastOpenFloorNo_OnStart; }
                }

                /// <summary>
                /// Changes only the pending copy, so AppendServerUpdateData keeps sending it until
                /// ClearServerUpdateData runs.
                /// </summary>
                public int RewardFloorNo_Update
                {
                    set { m_iRewardFloor_Update = 0 < value ? value : 0; }
                    get { return m_iRewardFloor_Update; }
                }

                public int LobbyFlag
                {
                    set { m_iLobbyFlag = 0 < value ? value : 0; }
                    get { return m_iLobbyFlag; }
                }

                /// <summary>
                /// Sets the server copy and the pending copy together, so a value from the server
                /// is not treated as a local change.
                /// </summary>
                public int RewardFloorNo
                {
                    set { m_iRewardFloorNo = 0 < value ? value : 0; m_iRewardFloor_Update = m_iRewardFloorNo; }
                    get { return m_iRewardFloorNo; }
                }

                public string LevelName
                {
                    get { return m_strLevelName; }
                    set { m_strLevelName = value; }
                }

                public long ServerTime
                {
                    get { return m_ServerTime; }
                    set { m_ServerTime = value; }
                }

// Rank 관련
#region Rank Related

				public int UserRankExp
				{
					get { return m_iUserRankExp; }
					set { m_iUserRankExp = value; }
				}

				/// <summary>
				/// Picks the first rank whose exp is above the player's experience, so rankInfo
				/// must be in rising exp order; e.g. with entries (1, 100) and (2, 300), 150 exp
				/// gives rank 2. If no entry is above it, UserRank keeps its old value.
				/// </summary>
				public void RefreshUserRank()
				{
					if( null == m_UserRankData.rankInfo )
					{
						Debug.Log( "RefreshUserRank : null == m_UserRankData.rankInfo" );
						return;
					}

					for( int iIndex = 0; iIndex < m_UserRankData.rankInfo.Count; iIndex++ )
					{
						if( m_iUserRankExp < m_UserRankData.rankInfo[iIndex].exp )
						{
							UserRank = m_UserRankData.rankInfo[iIndex].rank;

							break;
						}
					}
				}

				public int UserRank
				{
					get { return m_iUserRank; }
					// Ranks below 1 become 1. A known rank takes the next threshold and the energy
					// cap from its table entry; an unknown rank falls back to 0 and 100. Both
					// paths keep the heart cap at 5.
					set 
					{ 
						m_iUserRank = value;

						if( 1 > m_iUserRank )
							m_iUserRank = 1;

						bool bSuccessGetRankInfo = false;
						if( m_mapRankInfo.ContainsKey( m_iUserRank ) )
						{
							CRankInfo rankInfo = m_mapRankInfo[ m_iUserRank ];
							if( null != rankInfo )
							{
								bSuccessGetRankInfo = true;

								HeartCountMax = 5;
								UserRankExpNext = rankInfo.exp;
								EnergyPointMax = rankInfo.energy;
							}
						}

						if( false == bSuccessGetRankInfo )
						{
							HeartCountMax = 5;
							UserRankExpNext = 0; 
							EnergyPointMax = 100;
						}
					}
				}

				public int UserRankExpNext
				{
					get { return m_iUserRankExpNext; }
					set { m_iUserRankExpNext = value; }
				}


				/// <summary>
				/// Recharges hearts from wall-clock Unix milliseconds, one heart per
				/// c_lHeartRechargeTerm since m_lHeartFinalChangeTime. At 5 or more it returns
				/// without touching the waiting time.
				/// </summary>
				public void UpdateHeartCount()
				{
					if( 5 <= HeartCount )
						return ;

					long lCurTime = getTime();
					// A change time that was never recorded is treated as a full refill.
					if( 0 == m_lHeartFinalChangeTime )
					{
						m_lHeartFinalChangeTime		= lCurTime;
						m_lHeartWaitingTime = 0;
						HeartCount		= 5;
						return;
					}

					long lElapseTime = lCurTime - m_lHeartFinalChangeTime;

					// A recorded time later than now is reset to now, which starts the wait over.
					if( 0 > lElapseTime )
					{
						m_lHeartFinalChangeTime = lCurTime;
						m_lHeartWaitingTime = c_lHeartRechargeTerm;
						return;
					}

					// Remaining milliseconds become whole seconds; e.g. 10 minutes elapsed leaves
					// 1,200,000 ms, stored as 1200. A wait that has already passed is held at 0.
					m_lHeartWaitingTime = c_lHeartRechargeTerm - lElapseTime;
					m_lHeartWaitingTime = (long)(m_lHeartWaitingTime * 0.001f);

					if( 0 > m_lHeartWaitingTime )
						m_lHeartWaitingTime = 0;

					// More than one full term has to pass; at exactly 1,800,000 ms no heart is
					// added and the wait shows 0.
					if( lElapseTime > c_lHeartRechargeTerm )
					{
						// Example: 65 minutes elapsed gives 2 hearts, with 5 minutes left over.
						// The count stops at 5.
						long lChargeRate = lElapseTime / c_lHeartRechargeTerm;
						long lIncludeTime = lElapseTime % c_lHeartRechargeTerm;
						HeartCount += (int)lChargeRate;
						if( 5 < HeartCount )
							HeartCount = 5;

						// Below 5, the change time moves to now minus the leftover, so partial
						// progress carries over; e.g. 1 heart plus 65 minutes gives 3, and the
						// next heart is 25 minutes away. At 5 the old time stays.
						if( 5 > HeartCount )
						{
							m_lHeartFinalChangeTime = lCurTime - lIncludeTime;
						}
					}
				}

				public long HeartWaitingTime
				{
					get { return m_lHeartWaitingTime; }
				}

				/// <summary>
				/// Stores the value without clamping; UpdateHeartCount does its own capping at 5.
				/// </summary>
				public int HeartCount
				{
					set { 
   						m_iHeartCount = value; 
					}
					get { return m_iHeartCount; }
				}

				/// <summary>
				/// Floors at 5, so any lower value is raised to 5.
				/// </summary>
				public int HeartCountMax
				{
					set { m_iHeartCountMax = value; m_iHeartCountMax = m_iHeartCountMax > 5 ? m_iHeartCountMax : 5; }
					get { return m_iHeartCountMax; }
					
				}


				public long HeartFinalChangeTime
				{
					set { m_lHeartFinalChangeTime = value; }
					get { return m_lHeartFinalChangeTime; }
				}
#endregion

				public string DisplayName
				{
					set { m_DisplayName = value; }
					get { return m_DisplayName; }
				}

				public string FirstName
				{
					set { m_FirstName = value; }
					get { return m_FirstName; }
				}

				public string Email
				{
					set { m_Email = value; }
					get { return m_Email; }
				}

                /// <summary>
                /// Adds only what changed to an outgoing request: RewardFloorNo when the pending
                /// copy differs from the server copy, and LobbyFlag when the server has not
                /// reported one and the local flag is 1. A null object is ignored.
                /// </summary>
                public void AppendServerUpdateData(ref JsonObject jo)
                {
                    if (null == jo)
                        return;

                    bool bAppendReward = m_iRewardFloorNo != m_iRewardFloor_Update;
                    if (bAppendReward)
                    {
                        jo.Put("RewardFloorNo", m_iRewardFloor_Update);
                    }

                    if (!BLobbyFlag && 1 == m_iLobbyFlag)
                    {
                        jo.Put("LobbyFlag", m_iLobbyFlag);
                    }
                }

                /// <summary>
                /// Makes the server copy equal to the pending copy, so the next
                /// AppendServerUpdateData leaves RewardFloorNo out.
                /// </summary>
                public void ClearServerUpdateData()
                {
                    m_iRewardFloorNo = m_iRewardFloor_Update;
                }
        	};


/// <summary>
/// Shape of the rank table that LoadUserRankData deserializes; RefreshUserRank walks its list in
/// order.
/// </summary>
public class CUserRankData
{
	public List<CRankInfo> rankInfo;
}

/// <summary>
/// One rank row: exp is the threshold compared in RefreshUserRank and becomes UserRankExpNext, and
/// energy becomes EnergyPointMax.
/// </summary>
public class CRankInfo
{
	public int rank;
	public int exp;
	public int energy;
}
