/*
 * Plays a fan effect each time the object is enabled: it drops to local y 0, runs its tk2d
 * animation for 0.15 s, moves down to local y -1 and hides its renderer. The board's tool-mode
 * counter is raised for the whole sequence, lowered at the end, and followed by a gravity request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Constants;

public class CToolFan : MonoBehaviour
{
	void OnEnable()
	{	
		StartCoroutine(CoActFan());
	}
	
	IEnumerator CoActFan()
	{
		// Raised at the start and lowered just before gravity is requested, so the counter is
		// balanced once the coroutine finishes.
		CBoardManager.THIS.m_iIsOnToolMode++;
		
		LeanTween.moveLocalY(this.gameObject, 0, 0.2f).setEase(LeanTweenType.easeInBounce);

		yield return new WaitForSeconds(0.5f);

		GetComponent<tk2dSpriteAnimator>().Play();

		yield return new WaitForSeconds(0.15f);

		GetComponent<tk2dSpriteAnimator>().Stop();
		
		yield return new WaitForSeconds(0.15f);
		
		LeanTween.moveLocalY(this.gameObject, -1, 0.25f).setEase(LeanTweenType.easeOutBounce);

		yield return new WaitForSeconds(0.3f);
		
		// Only the renderer is turned off; the GameObject itself stays active.
		GetComponent<Renderer>().enabled = false;
		
		CBoardManager.THIS.m_iIsOnToolMode--;

		CBoardManager.THIS.ReqGravityWork(true);
	}
}
