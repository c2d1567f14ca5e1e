/*
 * Pops dynamite as soon as it starts: it waits 0.1 s, bounces to twice its scale over 0.5 s, then
 * destroys itself.
 */
using UnityEngine;
using System.Collections;
using Constants;
using System.Collections.Generic;

public class CToolDynamite : MonoBehaviour
{
	void Start()
	{
		DynamiteScaleTween();
	}

	public void DynamiteScaleTween()
	{
		StartCoroutine(CoDynamiteScaleTween());
	}

	public IEnumerator CoDynamiteScaleTween()
	{
		Vector3 newScale = new Vector3();
		newScale = this.transform.localScale;
		newScale *= 2f;

		yield return new WaitForSeconds(0.1f);

		LeanTween.scale(this.gameObject, newScale, 0.5f).setEase(LeanTweenType.easeOutBounce);

		// Waits 0.6 s after the tween starts, 0.1 s longer than the tween itself, so the bounce
		// completes before destruction.
		yield return new WaitForSeconds(0.1f + 0.5f);

		Destroy(this.gameObject);
	}
}
