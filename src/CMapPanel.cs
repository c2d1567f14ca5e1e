/*
 * Lobby panel whose enable hook and cancel handler do nothing.
 */
using UnityEngine;

public class CMapPanel : MonoBehaviour {

	void OnEnable ()
	{
		
	}
	
	public void OnCancel()
	{
		
	}
}
