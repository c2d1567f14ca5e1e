/*
 * Makes a clickable fountain play a sound and spawn a pooled magic effect, then ignore further
 * clicks for three seconds. Concealed toggles whether the FountainAnimation child is visible.
 */
using UnityEngine;
using System.Collections;

public class CFountainAnimation : MonoBehaviour
{
	public GameObject m_fxFountainMagic;
	private Transform m_Fountain;

	private bool m_bTouch = false;

	private bool m_bConcealed = false;
	public bool Concealed
	{
		// Hides the fountain child while concealed; before Awake finds the child, only the flag is
		// stored, and Awake applies it.
		set
		{
			m_bConcealed = value;
			
			if(null != m_Fountain)
				m_Fountain.gameObject.SetActive(!m_bConcealed);
		}
	}

	void Awake()
	{
		m_Fountain = transform.FindChild("FountainAnimation");
		Concealed = m_bConcealed;
	}

	/// <summary>
	/// Called by the UI event system when the object is clicked.
	/// </summary>
	void OnClick()
	{
		OnTouchFountain();
	}

	private void OnTouchFountain()
	{
		StartCoroutine(CoFx_FountainMagic());
	}
	
	IEnumerator CoFx_FountainMagic()
	{
		// m_bTouch is the guard: a click during the three-second wait exits at once, so only one
		// effect and one sound play per window.
		if(m_bTouch)
		{
			yield break;
		}

		m_bTouch = true;

		CLobbyManager.THIS.PlaySound_Fountain();

		Vector3 pos = transform.position;
		
		Transform objfxFountainMagic = PathologicalGames.PoolManager.Pools["Effect"].Spawn( m_fxFountainMagic, pos, Quaternion.identity );
		// Parenting the spawned effect to the fountain makes it move with this object.
		objfxFountainMagic.parent = gameObject.transform;
	
		yield return new WaitForSeconds(3.0f);
		
		m_bTouch = false;
	}
}
