using UnityEngine;

/// <summary>
/// Local notifications: on leaving the game, tells the player when the hearts will be full again
/// (if push alarms are on).
/// </summary>
public class CPushManager
{
	static CPushManager m_Instance = null;
	public static CPushManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CPushManager();
			}
			return m_Instance;
		}
	}

	const long c_lHeartRechargeTerm = 1800000;		// 30 min.

	public void ScheduleNotification()
	{
		int iMissing = CUserInfo.Instance.HeartCountMax - CUserInfo.Instance.HeartCount;
		if(!CConfigEx.Instance.PushAlarm || 0 >= iMissing)
		{
			return;
		}

		long lFullTime = CUserInfo.Instance.HeartFinalChangeTime + iMissing * c_lHeartRechargeTerm;
		int iSeconds = (int)((lFullTime - CUserInfo.getTime()) / 1000);
		if(0 < iSeconds)
		{
			UTNotifications.Manager.Instance.ScheduleNotification(iSeconds, Localization.Get("HeartFullTitle"), Localization.Get("HeartFullMessage"), 1);
		}
	}
}
