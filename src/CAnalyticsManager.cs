/*
 * Provides a singleton for analytics hooks that persists across scenes; the init, user and level
 * methods have empty bodies, and only OnPurchase does any work, mapping a product ID to a price.
 */
using UnityEngine;

public class CAnalyticsManager : MonoBehaviour
{
    public static GameObject		m_Owner;

    private static CAnalyticsManager	m_Instance;

    /// <summary>
    /// The getter builds a GameObject carrying the component on first access and marks it
    /// DontDestroyOnLoad, so the same instance survives scene loads.
    /// </summary>
    public static CAnalyticsManager Instance
    {
        get
        {
            if (null == m_Instance)
            {
                GameObject container = new GameObject();
                m_Instance = container.AddComponent(typeof(CAnalyticsManager)) as CAnalyticsManager;
                container.name = "(singleton) " + typeof(CAnalyticsManager).ToString();
                DontDestroyOnLoad(container);
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Only the first constructed instance becomes m_Instance; later ones leave it unchanged.
    /// </summary>
    public CAnalyticsManager()
    {
        if (null != m_Instance)
        {
            return;
        }
        m_Instance = this;
    }

    public void InitManager()
    {
    }

    public static void SetUserInfo(string strId, string strGender)
    {
    }

    public static void OnPurchase(string strId)
    {
        decimal cost = 0;
        switch (strId)
        {
        case "com.galsadex.gpt.cs.dia.20":
            cost = 1.99m;
            break;
        case "com.galsadex.gpt.cs.dia.55":
            cost = 4.99m;
            break;
        case "com.galsadex.gpt.cs.dia.120":
            cost = 9.99m;
            break;
        case "com.galsadex.gpt.cs.dia.390":
            cost = 29.99m;
            break;
        case "com.galsadex.gpt.cs.dia.900":
            cost = 59.99m;
            break;
        // Unrecognised product IDs return at once, leaving cost at 0.
        default:
            return;
        }
    }

    public static void LevelStart(int iLevelNo)
    {
    }

    public static void LevelComplete(int iLevelNo)
    {
    }
}
