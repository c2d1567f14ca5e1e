/*
 * Stores a level number and an inspector-hidden CLobbyFloor reference, both publicly settable by
 * other components.
 */
using UnityEngine;

public class CFloorInfo : MonoBehaviour
{
	[HideInInspector]
	public CLobbyFloor m_CLobbyFloor;
	private int m_iLevelNo = 0;
	public int LevelNo
	{
		get { return m_iLevelNo; }
		set { m_iLevelNo = value; }
	}
}
