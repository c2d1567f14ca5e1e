/*
 * Clicking the button hides this panel through the lobby manager.
 */
using UnityEngine;

public class CTakeTreasurePanel : MonoBehaviour {

	public void OnButtonClick() 
	{
		CLobbyManager.THIS.ReqShowPanel(this.gameObject, false, false);
	}
}
