// Stand-in for NGUI's UIBasicSprite: what sprites share, a flip and a fill amount.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
	}

	public Flip flip = Flip.Nothing;

	float m_fFillAmount = 1.0f;

	public float fillAmount
	{
		get { return m_fFillAmount; }
		set { m_fFillAmount = Mathf.Clamp01(value); }
	}
}
