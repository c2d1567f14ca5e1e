/*
 * Spinner that turns its object by -45 degrees about z every tenth of a second, eight steps per
 * turn, timed by real time so it keeps moving when timeScale is 0.
 */
using UnityEngine;

public class CLoadingBar : MonoBehaviour {

    float m_fNow;
    float m_fRot = 0.0f;
    Quaternion m_rot = Quaternion.identity;

	// Use this for initialization
	void Start () {
        m_fNow = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
        float fCur = Time.realtimeSinceStartup;
        float fUpdate = fCur - m_fNow;
        if (0.1f < fUpdate)
        {
            m_fNow = fCur;

            m_fRot -= 45.0f;
            m_rot = Quaternion.Euler(new Vector3(0, 0, m_fRot));
            transform.localRotation = m_rot;
        }
	}
}
