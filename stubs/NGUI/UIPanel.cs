// Stand-in for NGUI's UIPanel: keeps its alpha and the offset of its clipping area.
using UnityEngine;

public class UIPanel : UIRect
{
	public Vector2 clipOffset;

	float m_fAlpha = 1.0f;

	public override float alpha
	{
		get { return m_fAlpha; }
		set { m_fAlpha = Mathf.Clamp01(value); }
	}
}
