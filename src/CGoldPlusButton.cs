using UnityEngine;

/// <summary>
/// Placeholder button that only logs when clicked.
/// </summary>
public class CGoldPlusButton : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnClick()
	{
		Debug.Log ("CGoldPlusButton : OnClick");
	}
}
