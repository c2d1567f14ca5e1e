/*
 * Shows or hides the UI2DSprite on this object through IsOpen, and lets callers replace that
 * sprite's image through sprite2D.
 */
using UnityEngine;

public class CFloorLadder : MonoBehaviour
{
	private bool m_bIsOpen = false;
	public bool IsOpen
	{
		get { return m_bIsOpen; }
		set
		{
			m_bIsOpen = value;

			// Both branches copy the new flag into the sprite's enabled state: true shows the
			// sprite and false hides it.
			if(m_bIsOpen)
			{
				GetComponent<UI2DSprite>().enabled = m_bIsOpen;
			}
			else
			{
				GetComponent<UI2DSprite>().enabled = m_bIsOpen;
			}
		}
	}

	public Sprite sprite2D { set { GetComponent<UI2DSprite>().sprite2D = value; } }
}
