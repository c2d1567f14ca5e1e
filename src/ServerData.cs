/// <summary>
/// Connect 서버 유저정보 관리용 스크립트
/// 
/// </summary>
using UnityEngine;
using JsonOrg;
using SampleClassLibrary;

// 서버유저정보
public class CServerUserInfo : MonoBehaviour 
{
	/// <summary>
	/// Unity runs this constructor when AddComponent creates the component. The first instance
	/// created claims m_Instance, and later ones leave it unchanged.
	/// </summary>
	private CServerUserInfo()
	{
		if(m_Instance != null)
		{
			return;	
		}
		
		m_Instance = this;
	}

	// 싱글톤
	static CServerUserInfo m_Instance = null;
	/// <summary>
	/// Creates a hidden singleton object on first access. DontDestroyOnLoad keeps it alive across
	/// scene loads. The first access also starts the login unless a login call is already marked in
	/// progress.
	/// </summary>
	public static CServerUserInfo Instance
	{
		get
		{
			if( (null == m_Instance) )
			{
				GameObject go = new GameObject();
				m_Instance = go.AddComponent<CServerUserInfo>();
				go.name = "(singleton) " + (typeof(CServerUserInfo)).ToString();
				DontDestroyOnLoad(go);
				
				// 게임서버 로그인을 하고 있지 않으면, 로그인을 처리해준다
				if( false == CServerKiiLogin.Instance.isLoginCall )
				{
					CServerKiiLogin.Instance.LoginAccess();	
				}
			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// The flags come in pairs: an "in progress" flag and a result flag for refresh, save, update
	/// and inventory update. DoUpdateResult is what ShowNetworkErrorPanel checks.
	/// </summary>
	public bool IsOnRefresh;
	public bool isRefresh;

	public bool IsOnSave;
	public bool IsOnSaveResult;
	
	public bool IsOnUpdate;
	public bool DoUpdateResult;
	
	public bool IsInventoryUpdate;
	public bool InventoryUpdateResult;
	
	public bool isSave;

    JsonOrg.JsonObject saveAttribute = null;
}
//====================================================================================
/// <summary> 서버 커넥트용 유틸 </summary>
//====================================================================================
// 서버설정
public class CServerSet
{
	// 유저 속성 필드명 지정
	public const string User_Attribute_Gold = "Gold";
	/// <summary>
	/// Field names used as keys for user attributes on the server. Keep them in sync with the
	/// stored data.
	/// </summary>
	public const string User_Attribute_Diamond = "Diamond";
	public const string User_Attribute_Heart = "Heart";
	public const string User_Attribute_HeartFinalChangeTime = "HeartFinalChangeTime";
	public const string User_Attribute_ServerTime = "ServerTime";
	public const string User_Attribute_UserExp = "UserExp";
	public const string User_Attribute_Map = "Map";
	public const string User_Attribute_MapState = "MapState";
	public const string User_Attribute_UserRank = "UserRank";
	public const string User_Attribute_UserRankExp = "UserRankExp";
	
	public const string User_Attribute_Item = "Item";
	public const float m_ServerRequstTime = 1.0f;
	/// <summary>
	/// Starting values for a user's gold, diamonds, hearts, map state and rank.
	/// </summary>
	public const int m_DefaultGold = 1000;
	public const int m_DefaultDiamond = 10;
	public const int m_DefaultHeart = 5;
	public const int m_DefaultMapState = 1;		
	public const int m_DefaultUserRank = 1;		
	public const int m_DefaultUserRankExp = 0;	
}
