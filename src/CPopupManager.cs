/*
 * Singleton that shows and hides popup panels with a vertical slide and keeps a static list of
 * shown panels as a stack. Showing pushes a panel and sets MenuMode; hiding removes it and slides
 * it off, then RefreshShowPanel re-shows the last listed panel or clears MenuMode once the list is
 * empty.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class CPopupManager: MonoBehaviour {

	private static CPopupManager m_Instance = null;
	public CPopupManager()
	{
		if (null != m_Instance)
			return;
		m_Instance = this;
	}
	public static CPopupManager Instance
	{
		get {
			if (null == m_Instance)
			{
				GameObject obj = new GameObject();
				m_Instance = obj.AddComponent<CPopupManager>();
				obj.name = "(singleton) " + typeof(CPopupManager).ToString();
				DontDestroyOnLoad(obj);
			}
			return m_Instance;
		}
	}

    /// <summary>
    /// Static, so it outlives the singleton object; a panel already listed is not moved to the end
    /// when shown again.
    /// </summary>
    private static List<GameObject> m_ShowPanels = new List<GameObject>();

    public static void InitManager()
    {
    }
	
    public static void ClearAll()
    {
        m_ShowPanels.Clear();
        MenuMode = false;
    }
	
    public static void ReqShowPanel(GameObject goPanel, bool bShow, bool bInstant = false, bool bDestroy = false)
    {
        // The coroutine runs on the singleton, which is created on first use, so the caller's own
        // object need not be active.
        Instance.StartCoroutine(Instance.CoShowPanel(goPanel, bShow, bInstant, bDestroy));
    }

    public static bool m_bMenuMode = false;
    public static bool MenuMode
    {
        get
        {
            return m_bMenuMode;
        }
        set
        {
            m_bMenuMode = value;
        }
    }

    public IEnumerator CoShowPanel(GameObject goPanel, bool bShow, bool bInstant, bool bDestroy)
    {
        if (bShow)
        {
            MenuMode = true;
            if (m_ShowPanels.Contains(goPanel) == false)
            {
                m_ShowPanels.Add(goPanel);
            }

            if (bInstant)
            {
                goPanel.transform.localPosition = new Vector3(0, 0, 0);
                goPanel.SetActive(true);

                NGUITools.BringForward(goPanel);
            }
            else
            {
                // Starts 800 units above and slides to 0 in 0.3 s with an overshoot ease.
                goPanel.transform.localPosition = new Vector3(0, 800, 0);
                goPanel.SetActive(true);

                NGUITools.BringForward(goPanel);
                LeanTween.moveLocalY(goPanel, 0, 0.3f).setEase(LeanTweenType.easeOutBack);
            }            
        }
        else
        {
            if (m_ShowPanels.Contains(goPanel))
            {
                m_ShowPanels.Remove(goPanel);
            }

            if (bInstant)
            {
                goPanel.SetActive(false);
            }
            else
            {
                LeanTween.moveLocalY(goPanel, 800, 0.3f).setEase(LeanTweenType.easeInBack);
                // Waits for CCoFuncEx.CoSetActive to finish, given 0.33 s against the 0.3 s slide,
                // before the deactivate and refresh below.
                yield return StartCoroutine(CCoFuncEx.CoSetActive(goPanel, false, 0.33f));
            }

            goPanel.SetActive(false);           

            RefreshShowPanel();
        }
    }

    public static void RefreshShowPanel()
    {
        if (0 < m_ShowPanels.Count)
        {
            // The last listed panel is reset to the center and brought to the front.
            GameObject show = m_ShowPanels[m_ShowPanels.Count - 1];
            if (null != show)
            {
                show.transform.localPosition = new Vector3(0, 0, 0);
                show.SetActive(true);

                NGUITools.BringForward(show);
            }
        }
        else
        {
            MenuMode = false;
        }
    }
}
