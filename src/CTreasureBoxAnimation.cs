/*
 * Plays a one-time treasure box opening when the box is clicked. The closed box shakes three
 * times, is swapped for the open box, and then the shine and tool icon appear while an effect
 * spawns from the Effect pool and sounds play. The icon is hidden again three seconds later.
 * SetItem sets the icon sprite from an asset bundle sprite and can be called before the click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class CTreasureBoxAnimation : MonoBehaviour {
	private bool m_bTouch;
	private Transform m_BackShine;
	private Transform m_CloseBox;
	private Transform m_OpenBox;
	private Transform m_ToolIcon;

	void Awake()
	{
		m_CloseBox = transform.FindChild("CloseBox");
		m_OpenBox = transform.FindChild("OpenBox");
		
		m_BackShine = m_OpenBox.transform.FindChild("BackShine");
		m_BackShine.gameObject.SetActive(false);
		m_OpenBox.gameObject.SetActive(false);
		
		m_ToolIcon = transform.FindChild("ToolIcon").transform; 
		m_ToolIcon.gameObject.SetActive(false);
	}
	void OnClick()
	{
		// m_bTouch is never reset, so only the first click starts the animation.
		if(m_bTouch)
			return;
		m_bTouch = true;
		OnTouchBox();
	}
	void OnTouchBox()
	{
		StartCoroutine(CoSleepRotationBox());
	}
	IEnumerator CoSleepRotationBox()
	{
		CLobbyManager.THIS.PlaySound_ShakeTreasureBox();
		// Each pass tweens to -2 and then 2 degrees over 0.1 s each, so the three shakes take 0.6
		// s before the 0.4 s pause.
		for(int i = 0; i < 3; i++)
		{
			LeanTween.rotateZ(m_CloseBox.gameObject, -2, 0.1f);
			yield return new WaitForSeconds(0.1f);
			LeanTween.rotateZ(m_CloseBox.gameObject, 2, 0.1f);
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.4f);
		m_OpenBox.gameObject.SetActive(true); 
		m_CloseBox.gameObject.SetActive(false);
		CLobbyManager.THIS.PlaySound_TreasureBoxOpen();
		yield return new WaitForSeconds(0.2f);
		m_BackShine.gameObject.SetActive(true);
		m_ToolIcon.gameObject.SetActive(true);
		Vector3 pos = transform.position;
		
		// Spawns at the box's world position; m_fxOpenTreasureBox must be assigned in the
		// inspector.
		Transform objfx = PoolManager.Pools["Effect"].Spawn(m_fxOpenTreasureBox, pos, Quaternion.identity);
		CLobbyManager.THIS.PlaySound_TakeTreasure();
		yield return new WaitForSeconds(3f);
		m_ToolIcon.gameObject.SetActive(false);
	}
	public void SetItem(string toolImage)
	{
		m_ToolIcon.GetComponent<SpriteRenderer>().sprite = CAssetBundleManager.GetSprite(toolImage);
	}
	
	public GameObject m_fxOpenTreasureBox;
}
