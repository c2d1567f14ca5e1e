/*
 * Pops a bomb sprite as soon as it starts: after a 0.1 s delay it bounces to twice its scale over
 * 0.5 s and is then destroyed.
 */
using UnityEngine;
using System.Collections;
using Constants;
using System.Collections.Generic;

public class CToolBomb : MonoBehaviour
{
	void Start()
	{
		BombScaleTween();
	}

	public void BombScaleTween()
	{
		StartCoroutine(CoBombScaleTween());
	}

	public IEnumerator CoBombScaleTween()
	{
		Vector3 newScale = Vector3.zero;
		newScale = this.transform.localScale;
		newScale *= 2f;
		
		yield return new WaitForSeconds(0.1f);
		
		LeanTween.scale(this.gameObject, newScale, 0.5f).setEase(LeanTweenType.easeOutBounce);

		// Destroy is scheduled 0.55 s from here, just after the 0.5 s tween ends, so the object is
		// gone 0.65 s after the coroutine began.
		Destroy(this.gameObject, 0.55f);
	}
}
