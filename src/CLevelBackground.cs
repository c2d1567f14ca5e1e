/*
 * Makes the background clickable. On Start it adds a tk2dUIItem and a trigger BoxCollider if they
 * are missing, then logs each click.
 */
using UnityEngine;

public class CLevelBackground : MonoBehaviour
{
    private tk2dUIItem m_UIItem;

    void Awake()
    {
    }

    void Start()
    {
        if (null == this.GetComponent<tk2dUIItem>())
        {
            this.gameObject.AddComponent<tk2dUIItem>();
        }

        // An existing collider is kept as it is; only a newly added one is made a trigger.
        if (null == this.GetComponent<BoxCollider>())
        {
            this.gameObject.AddComponent<BoxCollider>();
            this.GetComponent<BoxCollider>().isTrigger = true;
        }

        m_UIItem = this.GetComponent<tk2dUIItem>();

        if (m_UIItem)
        {
            m_UIItem.OnClick += OnBackgroundClick;
        }
    }

    public void OnBackgroundClick()
    {
        Debug.Log("OnBackgroundClick");
    }
}
