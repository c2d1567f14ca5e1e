/*
 * Builds a scrolling list of heart-request rows, one per entry in the shared friend map, by
 * cloning the m_RequestHeartArea prefab into the scroll view 100 units apart. Only a window of
 * rows near the visible part is kept active: first rows 0 to 14, then after each drag the range
 * OnScrollUpdate computes. m_ListEnabled holds the indices currently enabled. Refresh shows the
 * no-friend area when the map is empty and otherwise goes through InitPanel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CRequestHeartPanel : MonoBehaviour
{
    private GameObject m_ScrollBar;
    private UIScrollView m_ScrollView;
    private UIPanel m_ScrollPanel;
    private List<int> m_ListEnabled;
    private List<int> m_ListEnabled_Old;
    public GameObject m_RequestHeartArea;
    private GameObject m_NoFriendListArea;
    private CRequestHeartArea[] m_FriendAreaPanel;

    private List<CFriendInfoEx> friendInfoList;

    private bool m_bInitPanel;
    private void Awake()
    {
        m_ScrollBar = transform.FindChild( "Scroll Bar" ).gameObject;
        m_ScrollView = transform.FindChild( "ScrollView" ).GetComponent<UIScrollView>();
        m_ScrollPanel = transform.FindChild( "ScrollView" ).GetComponent<UIPanel>();
        m_NoFriendListArea = transform.FindChild( "NoMessageListArea" ).gameObject;
        m_ListEnabled = new List<int>();
        m_ListEnabled_Old = new List<int>();
    }

    void OnEnable()
    {
        // Reassigned on each enable; the delegate fires when a drag ends, not on every scroll
        // frame.
        m_ScrollView.onDragFinished = OnScrollUpdate;
        InitPanel();
    }

    private void OnScrollUpdate()
    {
        float fCurrentPos = m_ScrollPanel.clipOffset.y;

        Debug.Log( "OnScrollUpdate : fCurrentPos=" + fCurrentPos );

        // Rows sit at y = -100·i, so the clip offset divided by -100 gives the top row in view.
        // The window starts 7 rows above it and spans 21 rows. For clipOffset.y = -1500 the top
        // row is 15, which gives iMin 8 and iMax 29, capped at the row count.
        int iMin = Mathf.RoundToInt( fCurrentPos / -100 ) - 7;
        if ( iMin < 0 )
            iMin = 0;
        int iMax = iMin + 21;
        if ( iMax > m_FriendAreaPanel.Length )
            iMax = m_FriendAreaPanel.Length;
        Debug.LogFormat( "OnScrollUpdate : iMin={0}, iMax={1}", iMin, iMax );

        // The previous window is kept so that, after the new one is enabled, only rows that left
        // it are disabled.
        m_ListEnabled_Old.Clear();
        for ( int i = 0; i < m_ListEnabled.Count; i++ )
        {
            m_ListEnabled_Old.Add( m_ListEnabled[i] );
        }

        m_ListEnabled.Clear();
        for ( int i = iMin; i < iMax; i++ )
        {
            m_FriendAreaPanel[i].gameObject.SetActive( true );

            m_ListEnabled.Add( i );
            Debug.Log( "m_ListEnabled[i]" + i );
        }

        for ( int i = 0; i < m_ListEnabled_Old.Count; i++ )
        {
            if ( !m_ListEnabled.Contains( m_ListEnabled_Old[i] ) )
            {
                Debug.Log( "m_ListEnabled_Old[i]" + m_ListEnabled_Old[i] );
                m_FriendAreaPanel[m_ListEnabled_Old[i]].gameObject.SetActive( false );
            }
        }
    }

    public void Refresh()
    {
        if ( gameObject.activeSelf == false )
            gameObject.SetActive( true );

        if ( CFriendManager.m_mapFriendInfoEx.Count > 0 )
        {
            m_NoFriendListArea.SetActive( false );

            InitPanel();
        }
        else
        {
            m_NoFriendListArea.gameObject.SetActive( true );
        }

    }
    #region UIEvent

    public void OnCancel()
    {
        CLobbyManager.THIS.ReqShowPanel( gameObject, false );
    }

    #endregion

    private void InitPanel( bool bForce = false )
    {
        // Builds the list, and again when friends were added since: rows already built are kept,
        // rows are added for the new ones and every row is set anew. The bForce parameter is not
        // read.
        if ( m_bInitPanel && m_FriendAreaPanel.Length >= CFriendManager.m_mapFriendInfoEx.Count ) return;
        m_bInitPanel = true;

        int iCount = CFriendManager.m_mapFriendInfoEx.Count;
        int iBuilt = ( null == m_FriendAreaPanel ) ? 0 : m_FriendAreaPanel.Length;

        // Array.Resize creates the array on the first call and keeps the already built rows on
        // later ones.
        System.Array.Resize( ref m_FriendAreaPanel, iCount );

        for ( int i = iBuilt; i < iCount; i++ )
        {
            GameObject FriendCreate = NGUITools.AddChild( m_ScrollView.gameObject, m_RequestHeartArea );
            CRequestHeartArea FriendScript = FriendCreate.GetComponent<CRequestHeartArea>();

            m_FriendAreaPanel[i] = FriendScript;

            m_FriendAreaPanel[i].transform.localPosition = new Vector3( 0f, i * -100 );

            // Rows past index 14 start disabled, and only rows 0 to 14 are recorded as enabled.
            if ( 14 < i )
            {
                m_FriendAreaPanel[i].gameObject.SetActive( false );
            }
            else
            {
                m_ListEnabled.Add( i );
            }
        }

        friendInfoList = new List<CFriendInfoEx>();

        friendInfoList.Clear();
        foreach ( KeyValuePair<string, CFriendInfoEx> item in CFriendManager.m_mapFriendInfoEx )
            friendInfoList.Add( item.Value );

        if ( 1 > friendInfoList.Count )
        {
            m_NoFriendListArea.gameObject.SetActive( true );
        }
        // The list and the array both take their size from the map count, so they match; rows pair
        // with friends in the map's enumeration order.
        for ( int i = 0; i < m_FriendAreaPanel.Length; i++ )
            m_FriendAreaPanel[i].FriendInfoSet( friendInfoList[i] );

        m_ScrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    private void RefreshFriendAreaPanel()
    {
        if ( !m_bInitPanel )
            return;

        if ( m_FriendAreaPanel == null || m_FriendAreaPanel.Length == 0 )
            return;
    }

}
