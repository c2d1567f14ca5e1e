/*
 * Animates a localized NowLoading label by appending one, two, then three dots, advancing every
 * quarter second of real time and looping.
 */
using UnityEngine;

public class CLoadingMessage : MonoBehaviour {
    float m_fNow;

    /// <summary>
    /// Starts at -1 so the first tick shows one dot; until then the label keeps its existing text.
    /// </summary>
    int m_iSelect = -1;
    UILabel m_lbMessage;

    void Start() 
    {
        m_fNow = Time.realtimeSinceStartup;
        m_lbMessage = gameObject.GetComponent<UILabel>();
    }
	
	// Update is called once per frame
	void Update () {
        float fCur = Time.realtimeSinceStartup;
        float fUpdate = fCur - m_fNow;
        if (0.25f < fUpdate)
        {
            m_fNow = fCur;

            m_iSelect++;
            if (2 < m_iSelect)
                m_iSelect = 0;

            string strNowLoading = Localization.Get("NowLoading");
            switch (m_iSelect)
            {
                case 0:
                    m_lbMessage.text = strNowLoading + ".";
                    break;
                case 1:
                    m_lbMessage.text = strNowLoading + "..";
                    break;
                case 2:
                    m_lbMessage.text = strNowLoading + "...";
                    break;
            }
        }
	}
}
