/*
 * Animates a loading label by cycling the localized NowLoading text through one, two and three
 * trailing dots, advancing one step each quarter second of real time.
 */
using UnityEngine;

public class CNowLoadingMessage : MonoBehaviour {

	private float m_fNow;
	private UILabel m_lbMessage;

	/// <summary>
	/// Starting at -1 makes the first tick show one dot.
	/// </summary>
	private int m_iSelect = -1;

	void Start(){
		m_fNow = Time.realtimeSinceStartup;
		m_lbMessage = this.GetComponent<UILabel> ();
	}

	void Update(){
		float fNow = Time.realtimeSinceStartup;

		if (0.25f < (fNow - m_fNow)) {
			m_fNow = fNow;

			m_iSelect++;
			if (2 < m_iSelect) {
				m_iSelect = 0;
			}

			string strNow = Localization.Get ("NowLoading");

			switch (m_iSelect) {
			case 0:
				m_lbMessage.text = (strNow + ".");
				break;
			case 1:
				m_lbMessage.text = (strNow + "..");
				break;
			case 2:
				m_lbMessage.text = (strNow + "...");
				break;
			}
		}
	}
}
