/*
 * Plays a timed bat sequence by switching between child sprites, moving them with LeanTween and
 * triggering sounds through CBoardManager.THIS. Awake caches the animator and four child objects
 * and hides three of them. OnEnable starts the sequence with one move cycle. The coroutine then
 * shows the sprites in turn: open, fly with a wobble, work, and die with a drop. With one move
 * cycle, the whole run lasts 0.2+0.3+0.2+0.8+0.5+0.35+0.3 = 2.65 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CBatAnimation : MonoBehaviour
{
    tk2dSpriteAnimator m_SpriteAnimator;

    GameObject m_objBat;
    GameObject m_objBatFly;
    GameObject m_objBatWork;
    GameObject m_objBatDie;
    void Awake()
    {
        m_SpriteAnimator = transform.GetComponent<tk2dSpriteAnimator>();

        m_objBat = transform.FindChild("BatSprite").gameObject;
        m_objBatFly = transform.FindChild("BatFlySprite").gameObject;
        m_objBatWork = transform.FindChild("BatWorkSprite").gameObject;
        m_objBatDie = transform.FindChild("BatDieSprite").gameObject;

        m_objBatFly.SetActive(false);
        m_objBatWork.SetActive(false);
        m_objBatDie.SetActive(false);
    }
    void OnEnable()
    {
        StartAnimation(1);

    }

    /// <summary>
    /// The default is two move cycles, while OnEnable passes one. Each call starts its own
    /// coroutine.
    /// </summary>
    public void StartAnimation(int iMoveCount = 2)
    {
        StartCoroutine(CoCreateBat(iMoveCount));
    }
    IEnumerator CoCreateBat(int iMoveCount)
    {
        CBoardManager.THIS.PlaySound_BatOpen();

        m_SpriteAnimator.Play();
        yield return new WaitForSeconds(0.2f);
        m_objBat.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        m_objBat.SetActive(false);

        CBoardManager.THIS.PlaySound_BatFly();
        m_objBatFly.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        // Each cycle runs four 0.2s tweens: left-up, back to the origin, right-up, back again.
        // That is 0.8s per cycle, so iMoveCount 2 adds 1.6s.
        for (int i = 0; i < iMoveCount; i++)
        {
            LeanTween.moveLocal(m_objBatFly, new Vector3(-0.1f, 0.1f, 0), 0.2f);
            yield return new WaitForSeconds(0.2f);
            LeanTween.moveLocal(m_objBatFly, new Vector3(0, 0, 0), 0.2f);
            yield return new WaitForSeconds(0.2f);
            LeanTween.moveLocal(m_objBatFly, new Vector3(0.1f, 0.1f, 0), 0.2f);
            yield return new WaitForSeconds(0.2f);
            LeanTween.moveLocal(m_objBatFly, new Vector3(0, 0, 0), 0.2f);
            yield return new WaitForSeconds(0.2f);
        }

        m_objBatFly.SetActive(false);
        m_objBatWork.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        CBoardManager.THIS.PlaySound_BatNumber2();
        yield return new WaitForSeconds(0.35f);
        m_objBatWork.SetActive(false);
        m_objBatDie.SetActive(true);
        // The 0.3s wait below matches this drop tween, so the die sprite is hidden as the drop
        // ends.
        LeanTween.moveLocalY(m_objBatDie, -1.3f, 0.3f);
        CBoardManager.THIS.PlaySound_BatClose();
        yield return new WaitForSeconds(0.3f);
        m_objBatDie.SetActive(false);


    }
}
