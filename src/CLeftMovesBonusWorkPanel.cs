/*
 * Shows a count of remaining moves. Assigning LeftMoves stores the value and writes it to the
 * LeftMoves child label.
 */
using UnityEngine;

public class CLeftMovesBonusWorkPanel : MonoBehaviour {
	CGameManager m_gm;
	UILabel m_lbLeftMoves;

	int m_iLeftMoves;

	public int LeftMoves {
		set {
			m_iLeftMoves = value;
			m_lbLeftMoves.text = m_iLeftMoves.ToString();
		}
		get {
			return m_iLeftMoves;
		}
	}
	
	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
	}

	void OnEnable() {
		// The label is looked up in OnEnable, so setting LeftMoves before the first enable reaches
		// a null label.
		m_lbLeftMoves = transform.FindChild("LeftMoves").GetComponent<UILabel>();
	}
}
