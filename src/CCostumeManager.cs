using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;
using JsonOrg;

/// <summary>
/// The costume table "gpt_costume" and the costumes the player owns and wears. A change to what is
/// worn goes to the server as "costumeInfo" with the next call.
/// </summary>
public class CCostumeManager
{
	static CCostumeManager m_Instance = null;
	public static CCostumeManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CCostumeManager();
			}
			return m_Instance;
		}
	}

	public CCostumeData m_CostumeData;
	public Dictionary<int, CCostumeInfo> m_mapCostumeInfo = new Dictionary<int, CCostumeInfo>();

	CCharacterCostume m_Costume;
	string m_strServerCostume;

	// Set from the server's answers, which also keeps the server's copy to compare with.
	public CCharacterCostume m_CharacterCostume
	{
		get { return m_Costume; }
		set { m_Costume = value; m_strServerCostume = JsonConvert.SerializeObject(value); }
	}

	// Until the server answers: the free costume of each part.
	CCostumeManager()
	{
		CCharacterCostume costume = new CCharacterCostume();
		costume.Head = NewPart(1000);
		costume.Body = NewPart(2000);
		costume.Bag = NewPart(3000);
		m_CharacterCostume = costume;
	}

	CCharacterCostume.CPart NewPart(int iId)
	{
		CCharacterCostume.CPart part = new CCharacterCostume.CPart();
		part.inUsed = iId;
		part.has = new List<int>() { iId };
		return part;
	}

	public void LoadCostumeData()
	{
		TextAsset asset = CAssetBundleManager.GetTextAsset("gpt_costume");
		if(null == asset)
		{
			return;
		}

		m_CostumeData = JsonConvert.DeserializeObject<CCostumeData>(asset.text);
		m_mapCostumeInfo.Clear();
		foreach(List<CCostumeInfo> list in new List<CCostumeInfo>[] { m_CostumeData.Head, m_CostumeData.Body, m_CostumeData.Bag })
		{
			foreach(CCostumeInfo info in list)
			{
				m_mapCostumeInfo[info.id] = info;
			}
		}
	}

	public void AppendServerUpdateData(ref JsonObject jo)
	{
		string strCostume = JsonConvert.SerializeObject(m_Costume);
		if(strCostume != m_strServerCostume)
		{
			jo.Put("costumeInfo", strCostume);
		}
	}

	public void ClearServerUpdateData()
	{
		m_strServerCostume = JsonConvert.SerializeObject(m_Costume);
	}
}
