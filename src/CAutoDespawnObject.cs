/*
 * Each time the object is enabled, checks every half second whether its particle system, children
 * included, is still alive. Once nothing is alive, it either unparents the object and despawns it
 * to the named pool or destroys it.
 */
using UnityEngine;

using System.Collections;

[RequireComponent(typeof(ParticleSystem))]	
public class CAutoDespawnObject : MonoBehaviour
{
	public string m_strPoolName;
	public bool m_bOnlyDeactivate = true;

	void OnEnable()
	{
		StartCoroutine("CoCheckAlive");
	}

	IEnumerator CoCheckAlive ()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);

			if((null == transform ) )
				break;

			if( false == GetComponent<ParticleSystem>().IsAlive(true) )
			{
				if(m_bOnlyDeactivate)
				{
					transform.SetParent(null);
					PathologicalGames.PoolManager.Pools[ m_strPoolName ].Despawn(transform);
				}
				else
				{
					Destroy(gameObject);
				}
				
				break;
			}
		}
	}
}
