/*
 * Spawns a pooled firework at a random point near the origin, waits 5 seconds, and repeats until
 * the shared count runs out. A count of 0 or less still plays once, and a second call starts a
 * second chain on the same counter.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CBonusScore : MonoBehaviour {

	UI2DSprite m_spThis;

	GameObject m_fxBonusFireWork;
	
	int m_iShowCount;
	
	void Awake()
	{
	}

	void Start () {	
	}

	public void ShowBonusScore( int iCount )
	{
		m_iShowCount = iCount;
		StartCoroutine(CoShowBonusScore() );
	}

	IEnumerator CoShowBonusScore()
	{
		float randomY = UnityEngine.Random.Range ( -0.4f, 0.2f );
		float randomX = UnityEngine.Random.Range ( -0.3f, 0.3f );
		
		Vector3 vecPos = new Vector3(randomX , randomY , 0);
		PathologicalGames.PoolManager.Pools[ "Effect" ].Spawn( CBoardManager.THIS.m_fxBonusFireWork, vecPos, Quaternion.identity);
		
		yield return new WaitForSeconds ( 5f );

		m_iShowCount--;

		if( 0 < m_iShowCount )
		{
			StartCoroutine(CoShowBonusScore() );
		}
	}

}
