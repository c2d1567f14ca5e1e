/*
 * Animates one dynamite piece into place. After a delay of 0.015 s per index, it snaps to a 600° z
 * rotation at 80% scale and spins to ±360° in a random direction. It then settles its rotation
 * near 1°, restores its scale and springs to posTarget. Staggering by index makes a group of
 * pieces start one after another.
 */
using UnityEngine;
using System.Collections;
using Constants;
using System.Collections.Generic;

public class CToolDynamiteItemReady : MonoBehaviour
{
	public void DynamitePieceScaleTween(Vector3 posTarget, float index)
	{
		StartCoroutine(CoDynamitePieceScaleTween(posTarget, index));
	}
	
	public IEnumerator CoDynamitePieceScaleTween(Vector3 posTarget, float index)
	{
		Vector3 newScale = this.transform.localScale;

		// The int overload of Random.Range excludes its upper bound, returning 0 or 1, so each
		// spin direction is equally likely.
		bool bMinus = Random.Range(0, 2) > 0 ? true : false;
		int iRot = 360;
		
		if(bMinus)
		{
			iRot = -360;
		}

		// Example: index 4 waits 0.06 s before animating.
		yield return new WaitForSeconds(0.015f * index);

		LeanTween.rotate(this.gameObject, new Vector3(0, 0, 600), 0.01f);
		LeanTween.scale(this.gameObject, newScale * 0.8f, 0.01f);
		LeanTween.rotate(this.gameObject, new Vector3(0, 0, iRot), 0.3f);

		yield return new WaitForSeconds(0.2f);
		
		LeanTween.rotate(this.gameObject, new Vector3(0, 0, 1), 0.3f);
		LeanTween.scale(this.gameObject, newScale, 0.4f);
		// posTarget is a local position, relative to the piece's parent.
		LeanTween.moveLocal(this.gameObject, posTarget, 0.4f).setEase(LeanTweenType.easeSpring);
	}
}
