/*
 * Drains a clipped progress sprite each time the object is enabled. The value starts at 1 and
 * falls by 0.75 per second, so the gauge empties in about 1.33 s; each frame it is written into
 * the clip rectangle.
 */
using UnityEngine;
using System.Collections;

public class CToolMoveFinger : MonoBehaviour
{
	tk2dClippedSprite m_spProgress;
	tk2dSprite m_spMoveFinger;

	void Awake()
	{
		// Awake expects children named progress and moveFinger with these components.
		m_spProgress = transform.FindChild("progress").GetComponent<tk2dClippedSprite>();
		m_spMoveFinger = transform.FindChild("moveFinger").GetComponent<tk2dSprite>();
	}

	void OnEnable()
	{
		StartCoroutine(CoUpdateGauge());
	}

	public IEnumerator CoUpdateGauge()
	{
		float fLeft = 1;

		while(0 <= fLeft)
		{
			fLeft -= Time.deltaTime * 0.75f;

			m_spProgress.ClipRect = new Rect(fLeft, 0f, -1f, 1f);

			yield return null;
		}
	}
}
