using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// The player's saved settings (PlayerPrefs), the scene the loading scene goes to next, and the
/// price table "gpt_config" that the server also charges by.
/// </summary>
public class CConfigEx
{
	public enum eGameStauts
	{
		Start,
		Lobby,
		Lobby_NextLevel,
		Level,
	}

	public class CConfigInfo
	{
		public int Heart_Price;
		public int Gold_Price;
		public int Retry_Level_Price;
		public int TreasureBox_Price;
		public int Old_TreasureBox_Price;
		public int OpenSlot_3_Price_Gold;
		public int OpenSlot_3_Price_Diamond;
		public int OpenSlot_4_Price_Gold;
		public int OpenSlot_4_Price_Diamond;
		public Dictionary<string, int> Item_Price_Gold = new Dictionary<string, int>();
		public Dictionary<string, int> Item_Price_Diamond = new Dictionary<string, int>();
	}

	public static CConfigInfo ConfigInfo = new CConfigInfo();

	static CConfigEx m_Instance = null;
	public static CConfigEx Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CConfigEx();
			}
			return m_Instance;
		}
	}

	public eGameStauts GameStatusNext = eGameStauts.Start;
	public bool m_bShowNoHeartPanel = false;

	bool m_bBGM = true;
	bool m_bSoundEffect = true;
	bool m_bPushAlarm = true;
	bool m_bHeartMessage = true;
	bool m_bShowFriends = true;

	public void LoadConfig()
	{
		m_bBGM = 1 == PlayerPrefs.GetInt("BGM", 1);
		m_bSoundEffect = 1 == PlayerPrefs.GetInt("SoundEffect", 1);
		m_bPushAlarm = 1 == PlayerPrefs.GetInt("PushAlarm", 1);
		m_bHeartMessage = 1 == PlayerPrefs.GetInt("HeartMessage", 1);
		m_bShowFriends = 1 == PlayerPrefs.GetInt("ShowFriends", 1);
	}

	public void LoadConfigInfo()
	{
		TextAsset asset = CAssetBundleManager.GetTextAsset("gpt_config");
		if(null != asset)
		{
			ConfigInfo = JsonConvert.DeserializeObject<CConfigInfo>(asset.text);
		}
	}

	void Save(string strKey, bool bValue)
	{
		PlayerPrefs.SetInt(strKey, bValue ? 1 : 0);
		PlayerPrefs.Save();
	}

	public bool BGM
	{
		get { return m_bBGM; }
		set { m_bBGM = value; Save("BGM", value); }
	}

	public bool SoundEffect
	{
		get { return m_bSoundEffect; }
		set { m_bSoundEffect = value; Save("SoundEffect", value); }
	}

	public bool PushAlarm
	{
		get { return m_bPushAlarm; }
		set { m_bPushAlarm = value; Save("PushAlarm", value); }
	}

	public bool HeartMessage
	{
		get { return m_bHeartMessage; }
		set { m_bHeartMessage = value; Save("HeartMessage", value); }
	}

	public bool ShowFriends
	{
		get { return m_bShowFriends; }
		set { m_bShowFriends = value; Save("ShowFriends", value); }
	}
}
