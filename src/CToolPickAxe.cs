/*
 * Plays a pickaxe swing on enable, then removes the object. It nudges down-right, winds to -64°
 * while moving further right over about 0.6 s, then swings back to 2° and partway left in 0.11 s
 * before being destroyed.
 */
using UnityEngine;
using System.Collections;
using Constants;
using System.Collections.Generic;

public class CToolPickAxe : MonoBehaviour
{
	void OnEnable()
	{	
		StartCoroutine(MovePickAxe());
	}

	private IEnumerator MovePickAxe()
	{
		Vector3 pos = new Vector3();
		Vector3 rot = new Vector3();

		pos = this.transform.position;
		
		pos.x += 0.06f;
		pos.y -= 0.06f;

		this.transform.position = pos;

		// Targets accumulate from the nudged world position: this tween aims at +0.22 x and -0.06
		// y, and the final swing then moves back by -0.19 x and +0.06 y.
		rot.z = -64f;
		pos.x += 0.22f;
		pos.y -= 0.06f;

		LeanTween.rotate(this.gameObject, rot, 0.6f).setEase(LeanTweenType.easeInQuad);
		LeanTween.move(this.gameObject, pos, 0.4f).setEase(LeanTweenType.easeInQuad);

		yield return new WaitForSeconds(0.6f);

		rot.z = 2f;
		pos.x -= 0.19f;
		pos.y += 0.06f;

		LeanTween.rotate(this.gameObject, rot, 0.11f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.move(this.gameObject, pos, 0.11f).setEase(LeanTweenType.easeOutQuint);

		// Destruction is timed to the end of the 0.11 s swing tweens.
		Destroy(this.gameObject, 0.11f);
	}
}
