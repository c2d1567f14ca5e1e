// Stand-in for NGUI's NGUITools: adding children under a parent, bringing a panel forward,
// the screen size. No sound is played.
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	// Puts the object last among its siblings, so it comes over them.
	public static void BringForward(GameObject go)
	{
		go.transform.SetAsLastSibling();
	}

	public static void PlaySound(AudioClip clip)
	{
	}
}
