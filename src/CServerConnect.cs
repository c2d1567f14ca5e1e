using UnityEngine;
using KiiCorp.Cloud.Storage;

/// <summary>
/// Connects the Kii SDK. The app id, key and site address are settings of the machine
/// (environment variables KII_APP_ID, KII_APP_KEY, KII_SITE), not part of the game.
/// </summary>
public static class CServerConnect
{
	public static bool IsKiiConnectCall = false;
	static bool m_bConnected = false;

	public static void KiiServerConnect()
	{
		IsKiiConnectCall = true;
		if(m_bConnected)
			return;

		Kii.Initialize(System.Environment.GetEnvironmentVariable("KII_APP_ID"),
		               System.Environment.GetEnvironmentVariable("KII_APP_KEY"),
		               System.Environment.GetEnvironmentVariable("KII_SITE"));
		m_bConnected = true;
		Debug.Log("CServerConnect : Kii connected : " + System.Environment.GetEnvironmentVariable("KII_SITE"));
	}

	public static bool IsKiiConnected()
	{
		return m_bConnected;
	}
}
