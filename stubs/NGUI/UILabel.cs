// Stand-in for NGUI's UILabel: a widget that keeps its text and colours.
using UnityEngine;

public class UILabel : UIWidget
{
	public Color effectColor = Color.black;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;

	string m_strText = "";

	public string text
	{
		get { return m_strText; }
		set { m_strText = value ?? ""; }
	}
}
