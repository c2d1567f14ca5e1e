using UnityEngine;
using System;

using KiiCorp.Cloud.Storage;
using JsonOrg;

/// <summary>
/// Runs one server code function at a time outside CServerManager's envelope. The caller polls
/// m_ServerConnected (the answer came back), then reads bServerError and returned (the
/// unwrapped returnedValue).
/// </summary>
public class CServerCall
{
	static CServerCall m_Instance = null;
	public static CServerCall Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CServerCall();
			}
			return m_Instance;
		}
	}

	public static JsonObject returned;

	public bool IsOnServerCall = false;
	public bool m_ServerConnected = false;
	public bool bServerError = false;

	public void Call(string strServerFunc, JsonObject joArg)
	{
		IsOnServerCall = true;
		m_ServerConnected = false;
		bServerError = false;
		returned = null;

		Kii.ServerCodeEntry(strServerFunc).Execute(KiiServerCodeEntryArgument.NewArgument(joArg),
			(KiiServerCodeEntry entry, KiiServerCodeEntryArgument args, KiiServerCodeExecResult result, Exception e) =>
			{
				if(null != e)
				{
					Debug.Log("CServerCall : " + strServerFunc + " : Error=" + e.Message);
					bServerError = true;
				}
				else
				{
					returned = result.ReturnedValue.GetJsonObject("returnedValue");
				}

				m_ServerConnected = true;
				IsOnServerCall = false;
			});
	}
}
