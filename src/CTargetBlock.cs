/*
 * Shakes the block's scale in a loop while it is active: two 0.45 s shakes, each followed by a 0.5
 * s wait, then a reset to unit scale.
 */
using UnityEngine;
using System.Collections;

public class CTargetBlock : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(CoStartTween());
    }

    IEnumerator CoStartTween()
    {
        while (true)
        {
            if (!this.gameObject.activeSelf)
            {
                yield break;
            }
            
            LeanTween.scale(gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.45f).setEase(LeanTweenType.easeShake);
                        
            yield return new WaitForSeconds(0.50f);

            // null != this uses Unity's destroyed-object check, which ends the loop if the object
            // was destroyed during the wait.
            if (null != this)
            {
                LeanTween.scale(gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.45f).setEase(LeanTweenType.easeShake);
               
                yield return new WaitForSeconds(0.50f);
            }

            if (null != this)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                yield break;
            }
        }
    }
}
