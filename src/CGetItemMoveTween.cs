/*
 * Plays a collected item's flight. It pops the scale up and down, then flies the object along a
 * four-point curve to a target while shrinking it. Finally it destroys the object and spawns an
 * end effect from the "Effect" pool at the target. ItemMoveTween stores the target and starts the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class CGetItemMoveTween : MonoBehaviour {
    public Vector3 m_posTarget;
    public GameObject m_fxItemMoveTweenEnd;

    /// <summary>
    /// bUpPosition picks the curve direction: true bends the path downward first and lasts 0.4 s,
    /// false bends upward and lasts 0.6 s.
    /// </summary>
    public void ItemMoveTween(Vector3 vecPosTarget, bool bUpPosition = true)
    {
        m_posTarget = vecPosTarget;
        StartCoroutine(CoGetItemMoveTween(bUpPosition));
    }

    public IEnumerator CoGetItemMoveTween(bool bUpPosition)
    {
        Vector3 curPos = transform.position;
        Vector3 newScale = transform.localScale;
        // The scale steps are 1.5x, then 1.5*0.8 = 1.2x, then 1.2*0.5 = 0.6x of the starting
        // scale.
        newScale *= 1.5f;
        LeanTween.scale(gameObject, newScale, 0.1f).setEase(LeanTweenType.easeOutBounce);
        yield return new WaitForSeconds(0.1f);
        newScale *= 0.8f;
        LeanTween.scale(gameObject, newScale, 0.1f).setEase(LeanTweenType.easeOutBounce);
        yield return new WaitForSeconds(0.1f);
        newScale *= 0.5f;
        LeanTween.scale(gameObject, newScale, 0.3f).setEase(LeanTweenType.easeInOutCirc);

        if (bUpPosition)
        {
            // The path keeps the starting z, so only x and y move toward the target.
            LeanTween.move(gameObject, new Vector3[] { curPos, new Vector3(curPos.x - 0.15f, curPos.y - 0.2f, curPos.z), new Vector3(curPos.x - 0.2f, curPos.y - 0.1f, curPos.z), new Vector3(m_posTarget.x, m_posTarget.y, curPos.z) }, 0.4f).setEase(LeanTweenType.animationCurve);
        }
        else
        {
            LeanTween.move(gameObject, new Vector3[] { curPos, new Vector3(curPos.x - 0.15f, curPos.y + 0.2f, curPos.z), new Vector3(curPos.x - 0.2f, curPos.y + 0.1f, curPos.z), new Vector3(m_posTarget.x, m_posTarget.y, curPos.z) }, 0.6f).setEase(LeanTweenType.animationCurve);
        }

        // The wait matches the move, so the object is destroyed as it reaches the target.
        yield return new WaitForSeconds(bUpPosition ? 0.4f : 0.6f);
        Destroy(gameObject);
        // The end effect is spawned at z 1, not at the item's depth.
        PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxItemMoveTweenEnd, new Vector3(m_posTarget.x, m_posTarget.y, 1), Quaternion.identity);
    }
}
