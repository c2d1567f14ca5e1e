using UnityEngine;
using System;
using System.Collections;

public class CBonusCoinMoveTween : MonoBehaviour
{
	public Vector3 m_posTarget = Vector3.zero;

	private void Awake()
	{
	}

	/// <summary>
	/// The coin grows 1.5x with a bounce, then after 0.4 s shrinks to 0.6 of that size, which is
	/// 0.9x the original. It flies along a four-point path to the target and returns to the pool
	/// 0.35 s later, just after the 0.33 s move.
	/// </summary>
	public IEnumerator CoMoveTween (Vector3 vecPosTarget)
	{
		m_posTarget = vecPosTarget;
		Vector3 curPos = this.transform.position;

		Vector3 newScale = this.transform.localScale;
		newScale = newScale * 1.5f;

		LeanTween.scale(this.gameObject, newScale, 0.3f).setEase(LeanTweenType.easeOutBounce);

		yield return new WaitForSeconds(0.4f);

		newScale = newScale * 0.6f;
		LeanTween.scale(this.gameObject, newScale, 0.3f);

		// iX is -1, 0 or 1. It picks the side of the small x offset of the middle path points, so
		// with 0 those points sit straight below the coin.
		int iX = UnityEngine.Random.Range(-1, 2);
		LeanTween.move(this.gameObject,
		               new Vector3[]{ curPos, 
						new Vector3(curPos.x - 0.15f * iX, curPos.y - 0.2f, curPos.z),
						new Vector3(curPos.x - 0.20f * iX, curPos.y - 0.1f, curPos.z),
						new Vector3(m_posTarget.x, m_posTarget.y, curPos.z) },
		               0.33f)
						.setEase(LeanTweenType.animationCurve)
					 ;

		yield return new WaitForSeconds(0.35f);

		PathologicalGames.PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxBonusCoinEnd, m_posTarget, Quaternion.identity);
		PathologicalGames.PoolManager.Pools["Effect"].Despawn(this.transform);
	}
}
