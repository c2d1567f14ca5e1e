/*
 * Forwards Message to the child label named Message, which is found in OnEnable, so set it only
 * after enabling.
 */
using UnityEngine;

public class CLoadingProgress : MonoBehaviour {
    UILabel m_lbMessage;

    public string Message
    {
        set
        {
            m_lbMessage.text = value;
        }
    }

    void OnEnable()
    {
        m_lbMessage = transform.FindChild("Message").GetComponent<UILabel>();
    }
}
