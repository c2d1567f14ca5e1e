/*
 * Shows reward amounts as "x n" in gold, item and experience labels through write-only setters.
 * The labels are found in OnEnable, so the setters work only after the panel has been enabled at
 * least once.
 */
using UnityEngine;

public class CLevelCompleteRewardPanel : MonoBehaviour {
	CGameManager m_gm;
	
	UILabel m_lbGoldCount;
	UILabel m_lbItemCount;
	UILabel m_lbExpPoint;

	public int GoldCount {
		set {
			m_lbGoldCount.text = "x " + value.ToString();
		}
	}

	public int ItemCount {
		set {
			m_lbItemCount.text = "x " + value.ToString();
		}
	}

	public int ExpPoint {
		set {
			m_lbExpPoint.text = "x " + value.ToString();
		}
	}

	void Awake() {
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
	}
	
	void OnEnable () {
		
		// The lookups repeat on every enable, so the cached labels always come from the current
		// child hierarchy.
		m_lbGoldCount = transform.FindChild("Gold").FindChild("Count").GetComponent<UILabel>();
		m_lbItemCount = transform.FindChild("Item").FindChild("Count").GetComponent<UILabel>();
		m_lbExpPoint = transform.FindChild("Exp").FindChild("Point").GetComponent<UILabel>();
	}

	public void Refresh() {
		if(CLevelManager.Instance.m_LevelData == null)
			return;
	}

	void OnClose() {
		
	}
}
