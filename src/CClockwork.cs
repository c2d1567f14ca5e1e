/*
 * Rotates three child gear transforms at the same time and shows an eye child only while they
 * turn. Awake caches the children by name, and OnEnable hides the eye. DoClockwork starts all
 * three rotation tweens and the eye coroutine together, and both use 0.38s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CClockwork : MonoBehaviour
{
    bool m_bTouch;
    Transform m_ClockWork_1;
    Transform m_ClockWork_2;
    Transform m_ClockWork_3;
    Transform m_Eye;

    //============================================================
    void Awake()
    {
        m_ClockWork_1 = transform.FindChild("Clockwork01");
        m_ClockWork_2 = transform.FindChild("Clockwork02");
        m_ClockWork_3 = transform.FindChild("Clockwork03");
        m_Eye = transform.FindChild("Clockwork_Eye");
    }

    void OnEnable()
    {
        m_Eye.gameObject.SetActive(false);
    }

    public void SetRotation_Left()
    {
    }

    public void SetRotation_Right()
    {
    }

    public void DoClockwork()
    {
        LeanTween.rotateAroundLocal(m_ClockWork_1.gameObject, Vector3.back, 90, 0.38f);
        LeanTween.rotateAroundLocal(m_ClockWork_2.gameObject, Vector3.back, -90, 0.38f);
        // The third gear makes a full turn while the other two make quarter turns in opposite
        // directions.
        LeanTween.rotateAroundLocal(m_ClockWork_3.gameObject, Vector3.back, -360, 0.38f);
        StartCoroutine(CoClockwork());
    }

    IEnumerator CoClockwork()
    {
        m_Eye.gameObject.SetActive(true);

        // The wait equals the tween duration, so the eye hides just as the gears stop.
        yield return new WaitForSeconds(0.38f);

        m_Eye.gameObject.SetActive(false);
    }
}
