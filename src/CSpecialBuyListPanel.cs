/*
 * Caches the scene's LobbyManager component on Awake; the back button does nothing.
 */
using UnityEngine;

public class CSpecialBuyListPanel : MonoBehaviour {
	private CLobbyManager m_lm;
	
	void Awake(){
		m_lm = GameObject.Find("LobbyManager").transform.GetComponent<CLobbyManager>();
	}
	
	public void OnBackButton(){
	}
}
