/*
 * Each public CoShow method sets the panel's OnShow to true and passes a lambda reading that flag
 * to one shared helper, which activates the panel, raises it with NGUITools.BringForward, polls
 * the flag once per frame and deactivates the panel when it turns false.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Coroutines shared by the scenes: each CoShow* shows a modal panel, waits until one of its
/// buttons clears OnShow, then hides it, so the caller can read the panel's Result.
/// </summary>
public static class CCoFuncEx
{
	public static IEnumerator CoSetActive(GameObject go, bool bActive, float fDelay)
	{
		// WaitForSeconds counts scaled game time, so a time scale of 0 holds the change back.
		yield return new WaitForSeconds(fDelay);
		go.SetActive(bActive);
	}

	static IEnumerator CoShowPanel(MonoBehaviour panel, System.Func<bool> isShown)
	{
		panel.gameObject.SetActive(true);
		NGUITools.BringForward(panel.gameObject);

		// If the flag is already false at the first check, the panel is shown and hidden in the
		// same frame.
		while(isShown())
		{
			yield return null;
		}

		panel.gameObject.SetActive(false);
	}

	public static IEnumerator CoShowOkPanel(COkPanel panel)
	{
		// These methods are not iterators, so OnShow is set at the call itself, before the caller
		// starts the coroutine.
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}

	public static IEnumerator CoShowYesNoPanel(CYesNoPanel panel)
	{
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}

	public static IEnumerator CoShowYesNoPanel_Provision(CYesNoPanel_Provision panel)
	{
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}

	public static IEnumerator CoShowBuyNowPanel(CBuyNowPanel panel)
	{
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}

	public static IEnumerator CoShowNetworkErrorPanel(CNetworkErrorPanel panel)
	{
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}

	public static IEnumerator CoShowResultFriendInvitePanel(CResultFriendInvitePanel panel)
	{
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}

	public static IEnumerator CoShowResultFriendInvitePanel(CResultFriendInvitePanel_kakao panel)
	{
		panel.OnShow = true;
		return CoShowPanel(panel, () => panel.OnShow);
	}
}
