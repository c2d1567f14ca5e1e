/*
 * Keeps the board in preview mode while this object is held down and leaves preview mode on
 * release.
 */
using UnityEngine;

public class CLeftDepth : MonoBehaviour {

	void OnPress(bool IsDown) {
		if(IsDown == true) {
			CBoardManager.THIS.ReqPreviewMode(true);
		} else {
			CBoardManager.THIS.ReqPreviewMode(false);
		}
	}
}
