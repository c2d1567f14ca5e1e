/*
 * Button callbacks for a special item panel, each with an empty body.
 */
using UnityEngine;

public class CBuySpecialItemPanel : MonoBehaviour {
	
    void Awake () {
	}
	
	public void OnBackButton()
	{
	}

	public void OnBuyButton()
	{
	}
	
	public void OnCancel()
	{
	}
}
