/*
 * Each of the three buttons (cancel, no and yes) opens the same fixed store page and then quits
 * the application, so the player cannot dismiss this update prompt.
 */
using UnityEngine;


public class CUpdateGamePanel : MonoBehaviour {
	public void OnCancel() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.VellaRen.GoldPOPTale.Kakao");
		Application.Quit ();
	}

	public void OnNoButton() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.VellaRen.GoldPOPTale.Kakao");
		Application.Quit ();
	}

	public void OnYesButton() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.VellaRen.GoldPOPTale.Kakao");
		Application.Quit ();
	}
}
