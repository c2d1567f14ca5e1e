/*
 * Spawns a twinkle effect at a random point near the origin every 0.7 seconds for as long as the
 * object runs coroutines. Each coroutine starts the next one and destroys its own effect 1.3
 * seconds later, so two or three effects overlap.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CBackShineLight : MonoBehaviour {

	public GameObject m_efLight_Buling;

	void Start () {	
		StartCoroutine(CoShowTwinkleLight() );
	}

	void Update () {

	}

	IEnumerator CoShowTwinkleLight()
	{
        Quaternion rot = new Quaternion();

		float randomY = UnityEngine.Random.Range ( -0.4f, 0.2f );
		float randomX = UnityEngine.Random.Range ( -0.3f, 0.3f );

		Vector3 vecPos = new Vector3(randomX , randomY , 0);
        GameObject obj = Instantiate(m_efLight_Buling, vecPos, rot) as GameObject;

		yield return new WaitForSeconds ( 0.7f );

		StartCoroutine(CoShowTwinkleLight() );

		yield return new WaitForSeconds ( 1.3f );

        Destroy(obj);
	}

}
