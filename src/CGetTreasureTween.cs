/*
 * Flies a pooled treasure object along a curve to a target while halving its scale. It then hides
 * its sprite, restores the scale and shows a child end effect for 0.35 s. Finally it re-enables
 * the sprite, hides the effect and despawns to the "Effect" pool. Awake must find the child effect
 * before GetTreasureTween is called.
 */
using UnityEngine;
using System.Collections;

public class CGetTreasureTween : MonoBehaviour {

    private Transform m_fxGetTreasure_End;
    public Vector3 m_posTarget;
    
    void Awake()
    {
        m_fxGetTreasure_End = this.transform.FindChild("fxGetTreasure_End");
    }

    public void GetTreasureTween(Vector3 vecPosTarget)
    {
        m_posTarget = vecPosTarget;
        StartCoroutine(CoGetTreasureTween()); 
    }

    public IEnumerator CoGetTreasureTween()
    {
        Vector3 curPos = transform.position;
        Vector3 curScale = gameObject.transform.localScale;
        Vector3 newScale = curScale * 0.5f;

        LeanTween.move(gameObject, new Vector3[] { curPos, new Vector3(curPos.x - 0.15f, curPos.y - 0.2f, curPos.z), new Vector3(curPos.x - 0.2f, curPos.y - 0.1f, curPos.z), new Vector3(m_posTarget.x, m_posTarget.y, curPos.z) }, 0.4f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(gameObject, newScale, 0.4f).setEase(LeanTweenType.easeOutSine);
        
        yield return new WaitForSeconds(0.4f);

        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if (null != sr)
        {
            sr.enabled = false;
        }

        // Scale and sprite are restored before despawning, so the pooled object looks right when
        // it is spawned again.
        gameObject.transform.localScale = curScale;
        
        m_fxGetTreasure_End.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.35f);

        if (null != sr)
        {
            sr.enabled = true;
        }

        m_fxGetTreasure_End.gameObject.SetActive(false);
        
        PathologicalGames.PoolManager.Pools["Effect"].Despawn(this.transform);
    }
}
