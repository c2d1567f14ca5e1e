/*
 * Builds one inventory row of four CInvenSlot children from the lobby's slot prefab, laid out left
 * to right, and passes item data to them by column.
 */
using UnityEngine;

public class CInvenLine : MonoBehaviour {

	[HideInInspector]
	public Transform m_Owner = null;
	
	private CInvenSlot[] m_InvenSlots;
	
	// Use this for initialization
	void Awake () 
	{
		m_InvenSlots = new CInvenSlot[4];
	}

	public void Initialize(Transform owner)
	{
		m_Owner = owner;

		// Slots start at x = -185 and step by 105, giving -185, -80, 25 and 130; each slot is also
		// handed the owner for its click message.
		int x = -185;
		
		Vector3 pos = Vector3.zero;
		
		for (int i = 0; i < 4; ++i)
		{
			GameObject slot = NGUITools.AddChild(gameObject, CLobbyManager.THIS.m_InvenSlot);
			
			if (null != slot)
			{
				if (null == slot.gameObject.GetComponent<CInvenSlot>())
				{
					slot.gameObject.AddComponent<CInvenSlot>();
				}
				
				m_InvenSlots[i] = slot.gameObject.GetComponent<CInvenSlot>();
				m_InvenSlots[i].m_Owner = m_Owner;
				
				pos.x = x;
				
				x += 105;
				
				m_InvenSlots[i].transform.localPosition = pos;
			}
		}
	}

	public void SetUserItem(int iIndex, CUserItem item)
	{
		// Out-of-range columns are ignored; this must follow Initialize, since the slots are
		// created there.
		if (0 <= iIndex && m_InvenSlots.Length > iIndex)
		{
			m_InvenSlots[iIndex].UserItem = item;
			m_InvenSlots[iIndex].Refresh();
		}
	}
}
