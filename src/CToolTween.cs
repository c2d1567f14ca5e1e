/*
 * On start, tweens the object to 1.2 times its current scale with a bounce ease, and setRepeat(-1)
 * repeats that tween indefinitely.
 */
using UnityEngine;
using Constants;

public class CToolTween : MonoBehaviour
{
	void Start()
	{
		DoScaleTween();
	}

	public void DoScaleTween()
	{
		Vector3 newScale = Vector3.zero;
		newScale = this.transform.localScale;
		newScale *= 1.2f;
		
		LeanTween.scale(this.gameObject, newScale, 0.4f).setEase(LeanTweenType.easeOutBounce).setRepeat(-1);
	}
}
