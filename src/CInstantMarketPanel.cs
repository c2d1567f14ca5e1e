/*
 * Closes its own panel through the scene's GameManager when the cancel action fires.
 */
using UnityEngine;

public class CInstantMarketPanel : MonoBehaviour {

	private CGameManager m_gm;

	private void Awake () {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
	}

	public void OnCancel ()
	{
		m_gm.ReqShowPanel(this.gameObject, false, false);
	}
}
