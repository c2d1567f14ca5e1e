/*
 * Hooks its tk2dUIItem click in Awake, logging each click and passing it on to the game manager's
 * OnTTClick.
 */
using UnityEngine;

public class CLevelGamePause : MonoBehaviour {
    private tk2dUIItem m_UIItem;
        
    void Awake()
    {
        m_UIItem = GetComponent<tk2dUIItem>();

        if (m_UIItem)
        {
            m_UIItem.OnClick += OnTTClick;
        }
    }

    void OnTTClick()
    {
        Debug.Log("CLevelGamePause : OnTTClick");

        CGameManager.THIS.OnTTClick();
    }
 
}
