/*
 * Lists the player's messages as a pool of CMessageAreaPanel rows inside a scroll view. CoRefresh
 * can reload the messages first. It then builds rows once through InitPanel and rebinds them
 * through RefreshAreaPanel, which grows the pool or hides surplus rows. With no messages, the
 * empty-list area is shown and the all-get button and scroll bar are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CMessagePanel : MonoBehaviour
{
    public GameObject m_MessageArea;
    public GameObject m_OnLoading;
    GameObject m_NoMessageListArea;
    GameObject m_ScrollBar;
    GameObject m_ScrollView;
    GameObject m_AllGetMessageButton;
    UILabel m_CountLabel;

    List<CMessageAreaPanel> m_lstMessageAreaPanel;
    /// <summary>
    /// Makes InitPanel a one-time build; later changes in message count are handled by
    /// RefreshAreaPanel.
    /// </summary>
    bool m_bInitPanel = false;

    // Use this for initialization
    void Awake()
    {
        m_OnLoading = transform.FindChild("OnLoading").gameObject;
        m_NoMessageListArea = transform.FindChild("NoMessageListArea").gameObject;
        m_AllGetMessageButton = transform.FindChild("AllGetMessage").gameObject;
        m_CountLabel = transform.FindChild("CountLabel").GetComponent<UILabel>();
        m_ScrollBar = transform.FindChild("Scroll Bar").gameObject;
        m_ScrollView = transform.FindChild("ScrollView").gameObject;

        m_lstMessageAreaPanel = new List<CMessageAreaPanel>();
    }

    private IEnumerator LoadMessage()
    {
        yield return StartCoroutine(CKakaoManager.Instance.KakaoMessageLoad());

        if (CKakaoManager.Instance.m_bKakaoMessageLoadComplete)
        {
            yield return StartCoroutine(CFriendManager.Instance.CoProcessGameRequests());
        }
    }

    public void Refresh(bool bReload = true)
    {
        if (false == gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Activating first is needed because Unity cannot start a coroutine on an inactive
        // GameObject.
        StartCoroutine(CoRefresh(bReload));
    }

    IEnumerator CoRefresh(bool bReload)
    {
        m_NoMessageListArea.SetActive(false);
        if (bReload)
        {
            // Only a reload asks for the messages again and updates the menu slot; Refresh(false)
            // rebinds the list as it stands.
            yield return StartCoroutine(CKakaoManager.Instance.CoReqKakaoMessageLoad());
            Debug.Log("CUserInfo.Instance.m_UserMessage.Count : "+ CUserInfo.Instance.m_UserMessage.Count);
            CLobbyManager.THIS.RefreshMenuSlot();
        }

        if (CUserInfo.Instance.m_UserMessage.Count > 0)
        {
            m_NoMessageListArea.SetActive(false);

            InitPanel();
            RefreshAreaPanel();
        }
        else
        {
            m_NoMessageListArea.SetActive(true);
            m_AllGetMessageButton.SetActive(false);
            m_ScrollBar.SetActive(false);
            // Still called with no messages so that any pooled rows are hidden.
            RefreshAreaPanel();
        }
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IMessagePanel.gameObject, false, false);
    }

    public void OnAllGetMessage()
    {
    }

    void InitPanel(bool bForce = false)
    {
        if (m_bInitPanel)
            return;
        m_bInitPanel = true;

        Debug.Log("InitPanel : Count=" + CUserInfo.Instance.m_UserMessage.Count);

        m_lstMessageAreaPanel.Clear();
        // Rows are laid out 125 units apart on local y, with row i at 125 * i.
        for (int i = 0; i < CUserInfo.Instance.m_UserMessage.Count; ++i)
        {
            GameObject go = NGUITools.AddChild(m_ScrollView.gameObject, m_MessageArea);
            CMessageAreaPanel script = go.GetComponent<CMessageAreaPanel>();
            script.transform.localPosition = new Vector3(0, 125 * i);

            script.SetMessage(CUserInfo.Instance.m_UserMessage[i], i);
            m_lstMessageAreaPanel.Add(script);
        }

        m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    void RefreshAreaPanel()
    {        
        // Example: with 3 rows and 5 messages, rows are added at y 375 and 500 and bound by the
        // loop below. With 5 rows and 2 messages, rows 2 to 4 are hidden.
        if( m_lstMessageAreaPanel.Count < CUserInfo.Instance.m_UserMessage.Count )
        {
            for(int i = m_lstMessageAreaPanel.Count; i < CUserInfo.Instance.m_UserMessage.Count; ++i)
            {
                GameObject go = NGUITools.AddChild(m_ScrollView.gameObject, m_MessageArea);
                CMessageAreaPanel script = go.GetComponent<CMessageAreaPanel>();
                script.transform.localPosition = new Vector3(0, 125 * i);

                m_lstMessageAreaPanel.Add(script);
            }
        }
        else
        {
            for(int i = CUserInfo.Instance.m_UserMessage.Count; i < m_lstMessageAreaPanel.Count; ++i)
            {
                m_lstMessageAreaPanel[i].gameObject.SetActive(false);
            }
        }

        // Rows are bound from a copy: a row drops the message of someone who is no longer a friend
        // from the list, and the messages after it must not shift under the loop.
        List<CMessage> lstMessage = new List<CMessage>(CUserInfo.Instance.m_UserMessage);
        for(int i = 0; i < lstMessage.Count; ++i)
        {
            if(i < lstMessage.Count)
            {
                // A row hidden while there were fewer messages is shown again when it is reused.
                m_lstMessageAreaPanel[i].gameObject.SetActive(true);
                m_lstMessageAreaPanel[i].SetMessage(lstMessage[i], i);
            }
            else
            {
                m_lstMessageAreaPanel[i].gameObject.SetActive(false);
            }
        }

        // Resetting after rebinding returns the scroll view to its start for the new content.
        m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
    }
}
