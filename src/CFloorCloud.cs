/*
 * Exposes DoTweenCloud for other code to call; the method body takes no action, so the flag passed
 * in has no effect.
 */
using UnityEngine;

public class CFloorCloud : MonoBehaviour
{
	public void DoTweenCloud(bool bSet)
	{
	}
}
