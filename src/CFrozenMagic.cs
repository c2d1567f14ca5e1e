/*
 * Slides this object in a straight line over 0.85 s, either horizontally or vertically, then
 * destroys it 0.75 s after it arrives. Callers run MoveH or MoveV as a coroutine.
 */
using UnityEngine;
using System.Collections;
using Constants;

public class CFrozenMagic : MonoBehaviour
{
	void OnEnable()
	{
	}

	public IEnumerator MoveH()
	{
		float fTime = 0.85f;
		float fTarget = 0.6f;

		// moveX targets an absolute world x of 0.6, not an offset from the current position.
		LeanTween.moveX(this.gameObject, fTarget, fTime).setEase(LeanTweenType.linear);

		yield return new WaitForSeconds(fTime);

		Destroy(this.gameObject, 0.75f);
	}

	public IEnumerator MoveV()
	{
		float fTime = 0.85f;
		float fTarget = -0.7f;

		// moveY targets an absolute world y of -0.7.
		LeanTween.moveY(this.gameObject, fTarget, fTime).setEase(LeanTweenType.linear);

		yield return new WaitForSeconds(fTime);

		Destroy(this.gameObject, 0.75f);
	}
}
