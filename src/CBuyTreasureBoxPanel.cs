/*
 * Gold, diamond and cancel callbacks for a treasure box panel, each with an empty body.
 */
using UnityEngine;

public class CBuyTreasureBoxPanel : MonoBehaviour {
	
	public void OnBuyTreasureBox_Gold()
	{

	}

	public void OnBuyTreasureBox_Diamod()
	{

	}

	public void OnCancel()
	{

	}
}
