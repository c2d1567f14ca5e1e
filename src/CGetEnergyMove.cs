using UnityEngine;
using System.Collections;

public class CGetEnergyMove : MonoBehaviour
{
    void OnEnable()
    {
        gameObject.GetComponent<Renderer>().enabled = true;
    }

    public IEnumerator CoGetEnergyMove(int iColor, int iEnergyValue, Vector3 posTarget)
    {
        // Random.Range with int arguments excludes the upper bound, so iPlus is -1, 0 or 1 and the
        // pop drifts left, straight up or right.
        float iPlus = Random.Range(-1, 2);
        float fGravity = this.transform.GetComponent<Rigidbody2D>().gravityScale;
        this.transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0.25f * iPlus, 0.85f);

        yield return new WaitForSeconds(0.2f);

        // Gravity and velocity are cleared so physics does not fight the LeanTween move that
        // follows.
        this.transform.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
        this.transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, 0.0f);

        LeanTween.move(gameObject, posTarget, 0.3f).setEase(LeanTweenType.easeInQuad);

        // The renderer is hidden as the move starts; OnEnable turns it back on when the pooled
        // object is reused.
        gameObject.GetComponent<Renderer>().enabled = false;
        
        yield return new WaitForSeconds(0.3f);

        yield return StartCoroutine(CGameManager.THIS.CoGetEnergy_End(posTarget));

        // Energy is added only after the end effect coroutine finishes, then the object goes back
        // to the "Effect" pool with its gravity, so the next pop falls again.
        CGameManager.THIS.AddEnergy(iColor, iEnergyValue);
        this.transform.GetComponent<Rigidbody2D>().gravityScale = fGravity;

        PathologicalGames.PoolManager.Pools["Effect"].Despawn(this.transform);
    }
}
