using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads the asset bundles whose addresses the server's version check gives, then serves
/// their text assets and sprites by name and loads the tables the game reads from them.
/// </summary>
public class CAssetBundleManager
{
	static CAssetBundleManager m_Instance = null;
	public static CAssetBundleManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CAssetBundleManager();
			}
			return m_Instance;
		}
	}

	public static string BundleAndroidURL;
	public static string BundleLobbyURL;
	public static string BundleCostumedataURL;
	public static string BundleItemdataURL;
	public static string BundleGamedataURL;

	public static bool IsOnAssetBundleWork = false;
	public static bool IsInitManager = false;
	public static bool IsInitialized = false;

	// key: file name of the bundle
	public static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
	public static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
	public static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
	static List<AssetBundle> m_LoadedAssetBundles = new List<AssetBundle>();

	public IEnumerator CoInitManager()
	{
		if(IsInitManager)
			yield break;

		IsInitManager = true;
		IsOnAssetBundleWork = true;
		m_DownloadingErrors.Clear();
		m_LoadedAssetBundles.Clear();

		foreach(string url in new string[] { BundleAndroidURL, BundleLobbyURL, BundleCostumedataURL, BundleItemdataURL, BundleGamedataURL })
		{
			string strFileName = System.IO.Path.GetFileName(url);
			WWW download = new WWW(url);
			m_DownloadingWWWs[strFileName] = download;

			do
			{
				yield return new WaitForSeconds(0.1f);
			} while(!download.isDone);

			m_DownloadingWWWs.Remove(strFileName);

			if(!string.IsNullOrEmpty(download.error))
			{
				Debug.Log("CAssetBundleManager : " + url + " : " + download.error);
				// The work stays unfinished, so the start screen sees the error and retries.
				m_DownloadingErrors[strFileName] = download.error;
				yield break;
			}

			m_LoadedAssetBundles.Add(download.assetBundle);
		}

		CUserInfo.Instance.LoadUserRankData();
		CInventory.Instance.LoadItemData();
		CCostumeManager.Instance.LoadCostumeData();
		CConfigEx.Instance.LoadConfigInfo();

		IsOnAssetBundleWork = false;
	}

	public static TextAsset GetTextAsset(string strName)
	{
		foreach(AssetBundle bundle in m_LoadedAssetBundles)
		{
			if(bundle.Contains(strName))
			{
				return bundle.LoadAsset<TextAsset>(strName);
			}
		}
		return null;
	}

	public static Sprite GetSprite(string strName)
	{
		if(string.IsNullOrEmpty(strName) || 0 == m_LoadedAssetBundles.Count)
		{
			return null;
		}
		return m_LoadedAssetBundles[0].LoadAsset<Sprite>(strName);
	}
}
