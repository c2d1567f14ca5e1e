// Stand-in for LeanTween's LTDescr: one running tween. It takes its start value on its first update, moves linearly to its end value
// over its time (punch and easeShake swing out by the end value and come back to the start), repeats as set, then calls its completion.
using System;
using UnityEngine;

public class LTDescr
{
	GameObject m_go;
	float m_fTime;
	float m_fPassed;
	Func<bool, Action<float>> m_start;
	Action<float> m_apply;
	LeanTweenType m_ease = LeanTweenType.linear;
	int m_iLoops;
	Action<object> m_onComplete;
	object m_onCompleteParam;

	// start is called on the first update and gives the setter of the value at a ratio (0 start, 1 end); its argument says
	// the end value is an amount added to the start (punch and easeShake).
	internal LTDescr(GameObject go, float time, Func<bool, Action<float>> start)
	{
		m_go = go;
		m_fTime = time;
		m_start = start;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		m_ease = ease;
		return this;
	}

	public LTDescr setRepeat(int repeat)
	{
		m_iLoops = repeat;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
	{
		m_onComplete = onComplete;
		m_onCompleteParam = onCompleteParam;
		return this;
	}

	// Returns false once the tween has ended or its object is gone.
	internal bool Update(float delta)
	{
		if (m_go == null)
		{
			return false;
		}
		bool bSwing = m_ease == LeanTweenType.punch || m_ease == LeanTweenType.easeShake;
		if (m_apply == null)
		{
			m_apply = m_start(bSwing);
		}

		m_fPassed += delta;
		float fRatio = m_fTime <= 0 ? 1 : Mathf.Clamp01(m_fPassed / m_fTime);
		if (bSwing)
		{
			m_apply(Mathf.Sin(fRatio * Mathf.PI * 2) * (1 - fRatio));
		}
		else
		{
			m_apply(fRatio);
		}

		if (fRatio < 1)
		{
			return true;
		}
		if (m_iLoops < 0 || 1 < m_iLoops)
		{
			if (0 < m_iLoops)
			{
				m_iLoops--;
			}
			m_fPassed = 0;
			return true;
		}
		if (m_onComplete != null)
		{
			m_onComplete(m_onCompleteParam);
		}
		return false;
	}
}
