/*
 * Holds a yes/no outcome for a caller to read: OnShow stays true until a button clears it, and
 * Result is true only after the OK button.
 */
using UnityEngine;

public class CNotUpgradePanel : MonoBehaviour
{
    bool m_bOnShow;
    bool m_bResult;

    public bool OnShow
    {
        set { m_bOnShow = value; }
        get { return m_bOnShow; }
    }

    public bool Result
    {
        get { return m_bResult; }
    }

    public void OnOkButton()
    {
        m_bOnShow = false;
        m_bResult = true;
    }

    public void OnCancel()
    {
        m_bOnShow = false;
        m_bResult = false;
    }
}
