/*
 * Side panel that lists friends' standings for one level in a scrolling grid, reusing a pool of
 * row objects made from the m_FriendLevelRankInfo prefab. Refresh picks the path: a Kakao login
 * fetches the list through CFriendManager and fills rows, and any other login hides every row.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLevelTopFriendsPanel : MonoBehaviour {

    private GameObject m_UIRoot = null;
    public GameObject m_FriendLevelRankInfo;

    UIScrollView m_ScrollView = null;
    UIGrid m_TopFriendGrid = null;
    Transform m_FacebookConnect = null;

    private List<CFriendLevelRankInfo> m_lstFriendLevelRankInfo;

    public int m_iLevelNo = 0;

	void Awake() 
    {
        m_UIRoot = GameObject.Find("UI Root");
       
        m_ScrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
        m_TopFriendGrid = m_ScrollView.transform.FindChild("TopFriendGrid").GetComponent<UIGrid>();
        m_FacebookConnect = transform.FindChild("FacebookConnect");

        m_lstFriendLevelRankInfo = new List<CFriendLevelRankInfo>();
    }

    public int LevelNo
    {
        get
        {
            return m_iLevelNo;
        }
        set
        {
            m_iLevelNo = value;
        }
    }

    /// <summary>
    /// A level of 0 or less keeps the previously set LevelNo.
    /// </summary>
    public void Refresh(int iLevelNo = 0)
    {
        Debug.Log("CLevelTopFriendsPanel Refresh");

        if (0 < iLevelNo)
            LevelNo = iLevelNo;

        m_FacebookConnect.gameObject.SetActive(false);
        if (CUserInfo.Instance.LoginMode == CUserInfo.eLoginMode.Kakao)
        {
            ShowTopFriends();
        }
        else
        {
            PreparePanel(0);
        }        
    }

    /// <summary>
    /// Grows the pool to iFriendCount but never destroys rows; e.g. with 3 pooled and 5 needed it
    /// adds 2 and shows all 5, and a later call with 2 shows 2 and hides 3.
    /// </summary>
    void PreparePanel(int iFriendCount)
    {
        if (iFriendCount > m_lstFriendLevelRankInfo.Count)
        {
            int iShortCount = iFriendCount - m_lstFriendLevelRankInfo.Count;
            Vector3 NewPos = Vector3.zero;

            for (int i = 0; i < iShortCount; i++)
            {
                GameObject newObj = NGUITools.AddChild(m_TopFriendGrid.gameObject, m_FriendLevelRankInfo);
                CFriendLevelRankInfo FriendInfo = newObj.GetComponent<CFriendLevelRankInfo>();
                m_lstFriendLevelRankInfo.Add(FriendInfo);
            }
        }

        for (int i = 0; i < iFriendCount; i++)
        {
            m_lstFriendLevelRankInfo[i].gameObject.SetActive(true);
        }

        int iRestCount = m_lstFriendLevelRankInfo.Count - iFriendCount;
        if (iRestCount > 0)
        {
            for (int i = iFriendCount; i < m_lstFriendLevelRankInfo.Count; i++)
            {
                m_lstFriendLevelRankInfo[i].gameObject.SetActive(false);
            }
        }
    }


    public void ShowTopFriends()
    {
        List<CFriendLevelRank> lstFriendLevelRank;
        // A failed lookup hides all rows instead of leaving the previous level's entries visible.
        if (CFriendManager.GetFriendLevelRank(LevelNo, out lstFriendLevelRank) == false)
        {
            PreparePanel(0);
            return;
        }

        PreparePanel(lstFriendLevelRank.Count);
        for (int i = 0; i < lstFriendLevelRank.Count; i++)
        {
            // Rows are filled in list order, with the list index passed along as the position.
            m_lstFriendLevelRankInfo[i].SetFriendInfo(lstFriendLevelRank[i], i);
        }

        // Lays out the active rows first, then resets the scroll view to its start over the new
        // content.
        m_TopFriendGrid.Reposition();
        m_ScrollView.ResetPosition();
    } 
}
