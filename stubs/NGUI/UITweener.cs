// Stand-in for NGUI's UITweener: while enabled, moves its factor from 0 to 1 (or back) over its
// duration in game time, and hands each step to the tween's value.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float m_fFactor = 0f;
	float m_fDirection = 1f;

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	// Back to the start of the way it plays, and that value shown.
	public void ResetToBeginning()
	{
		m_fFactor = m_fDirection < 0f ? 1f : 0f;
		OnUpdate(m_fFactor);
	}

	void Play(bool forward)
	{
		m_fDirection = forward ? 1f : -1f;
		enabled = true;
	}

	void Update()
	{
		float delta = duration > 0f ? Time.deltaTime / duration : 1f;
		m_fFactor = Mathf.Clamp01(m_fFactor + delta * m_fDirection);
		OnUpdate(m_fFactor);
		if (m_fFactor == (m_fDirection > 0f ? 1f : 0f))
			enabled = false;
	}

	protected abstract void OnUpdate(float factor);
}
