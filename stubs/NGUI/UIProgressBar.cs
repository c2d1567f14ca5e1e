// Stand-in for NGUI's UIProgressBar: keeps a value between 0 and 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float m_fValue;

	public float value
	{
		get { return m_fValue; }
		set { m_fValue = Mathf.Clamp01(value); }
	}
}
