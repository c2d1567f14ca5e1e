/*
 * Button callbacks for an old treasure box panel, each with an empty body.
 */
using UnityEngine;

public class CBuyOldTreasureBoxPanel : MonoBehaviour {

	void Awake()
	{

	}

	public void OnBuyOldTreasureBoxButton()
	{

	}

	public void OnCancel()
	{

	}
}
