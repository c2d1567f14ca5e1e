/*
 * Builds and drives the lobby's slide-in minimap. InitMiniMap fills the scroll view with one tower
 * per 30 levels, stacked 512 units apart, and a waypoint marker every 20 levels. It must run
 * before any open, because opening, marker placement and click lookup all index the tower list.
 * Opening pauses the lobby, scrolls to the player's last completed level, fills the road up to it,
 * redraws the friend and player markers and slides the panel in. Closing lifts the pause and
 * slides the panel out, hiding its contents if it is still closed. Level positions come from each
 * tower's per-slot tables, mapped from road-sprite space into scroll-view space.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMiniMap : MonoBehaviour 
{
	#region Instance Fields
	
		private UI2DSprite m_OpenButton;
		private UIScrollView m_ScrollView;
		private UIPanel m_ScrollPanel;
		private UI2DSprite m_BG;
		private UI2DSprite m_Head;

	    public GameObject m_MiniMapTower;
	    public GameObject m_MiniMapWP;
	    public GameObject m_MiniMapFriend;

	    public Sprite m_btnOpen;
	    public Sprite m_btnClose;

	    /// <summary>
	    /// Waypoint sprites; index 1 is used for waypoints above level 100.
	    /// </summary>
	    public Sprite[] m_spWP;
	    
	    /// <summary>
	    /// One entry per 30-level page; the page of a level is level / 30.
	    /// </summary>
	    List<CMiniMapTower> m_lstMiniMapTower;
	    List<CMiniMapWayPoint> m_lstMiniMapWP;
	    
	    /// <summary>
	    /// Slide targets for local x. The Awake values are replaced in Start from the screen width.
	    /// </summary>
	    float m_fPosClose;
		float m_fPosOpen;

	    public bool m_bOpened;

	#endregion
    
    #region Extension Methods
    #endregion
    
    #region Private Methods

        void Awake()
        {
            m_lstMiniMapTower = new List<CMiniMapTower>();
            m_lstMiniMapWP = new List<CMiniMapWayPoint>();

			m_OpenButton = transform.FindChild("OpenButton").GetComponent<UI2DSprite>();
			m_BG = transform.FindChild("BG").GetComponent<UI2DSprite>();

			m_ScrollView = transform.FindChild("ScrollView").GetComponent<UIScrollView>();
			m_ScrollPanel = transform.FindChild("ScrollView").GetComponent<UIPanel>();
			m_Head = m_ScrollView.transform.FindChild("Head").GetComponent<UI2DSprite>();

			m_fPosClose = 434;
			m_fPosOpen = 177; 
        }
        
        /// <summary>
        /// Every enable starts with the scroll reset and the contents hidden.
        /// </summary>
        void OnEnable()
        {
			m_ScrollView.ResetPosition();
			m_ScrollView.gameObject.SetActive(false);
			m_BG.gameObject.SetActive(false);
        }

        void Start()
        {

			UpdateControlPositions();
			// The instant close snaps the panel off-screen on the first frame without tweening.
			StartCoroutine(CoCloseMiniMap(true));
        }

		void UpdateControlPositions()
		{
			// Gives the width in UI units once the height is scaled to 1024. A 1920x1080 screen
			// gives about 1820.4, which puts the closed x at about 1051.2 and the open x at about
			// 799.2.
			float fScreenMaxWidth = NGUITools.screenSize.x * (1024.0f / NGUITools.screenSize.y);

			m_fPosClose = fScreenMaxWidth*0.5f + 141;
			m_fPosOpen = fScreenMaxWidth*0.5f - 111;
		}
    #endregion 
    
    #region Public Methods
       
        public void OnOpenMiniMap()
        {
			m_bOpened = !m_bOpened;

			if(m_bOpened)
			{
				OpenMiniMap();
			}
			else
			{
				CloseMiniMap();
			}
        }
       
        public void InitMiniMap()
        {
			int iLevelCount = CLevelManager.Instance.m_LobbyData.levelCount;
        	Debug.LogFormat("InitMiniMap : iLevelCount={0}", iLevelCount);

            // Adds one page beyond the integer quotient. 95 levels give 4 towers at y -256, 256,
            // 768 and 1280, and 90 levels also give 4.
            int iPageCount = iLevelCount / 30 + 1;
            for(int i = 0; i < iPageCount; i ++)
            {
                GameObject objTemp = NGUITools.AddChild(m_ScrollView.gameObject, m_MiniMapTower);
                CMiniMapTower component = objTemp.GetComponent<CMiniMapTower>();
                m_lstMiniMapTower.Add(component);
                component.transform.localPosition = new Vector3(20.0f, i * 512.0f - 256.0f);

            }
			// Waypoints sit at levels 10, 30, 50 and so on. The y step of 341.33 is 20 levels at
			// 512 units per 30 levels, and 95 levels give 4 waypoints, at levels 10 to 70.
			int iWayPointCount = iLevelCount / 20;
			for(int i = 0; i < iWayPointCount; i ++)
            {
                GameObject objTemp = NGUITools.AddChild(m_ScrollView.gameObject, m_MiniMapWP);
                CMiniMapWayPoint component = objTemp.GetComponent<CMiniMapWayPoint>();
                component.WayPointLevel = i * 20 + 10;
                // Level 110 is the first waypoint to take the second sprite.
                if(100 < component.WayPointLevel)
                {
					component.GetComponent<UI2DSprite>().sprite2D = m_spWP[1];
                }
                m_lstMiniMapWP.Add(component);
                component.transform.localPosition = new Vector3(-78.0f, i * 341.33334f - 346.0f);

            }
		
			// It is called again on every open, after the earlier markers are removed.
			UpdateFriendsInfo();

        }

		public void OpenMiniMap()
		{
			// Pause
			m_bOpened = true;
			CLobbyManager.THIS.ShowLobbyPause(true, true);
			CLobbyManager.THIS.ShowGamePause(true, false);

			// Raises the minimap's widget depth so it draws above its siblings.
			NGUITools.BringForward(gameObject);

			m_ScrollView.gameObject.SetActive(true);
			m_BG.gameObject.SetActive(true);

			// Scrolls to the player's level and fills the road before the markers are drawn.
			SetPosition(CUserInfo.Instance.LastCompleteLevelNo);
			// The friends' and the player's markers of an earlier open are removed before they are
			// drawn again.
			foreach(CMiniMapFriend old in m_ScrollView.GetComponentsInChildren<CMiniMapFriend>())
				Destroy(old.gameObject);
			UpdateFriendsInfo();
			UpdateMyInfo();

			m_OpenButton.sprite2D = m_btnClose;
			LeanTween.moveLocalX(gameObject, m_fPosOpen, 0.35f).setEase(LeanTweenType.easeOutCubic);
		}

		public void CloseMiniMap()
		{
			StartCoroutine(CoCloseMiniMap());
		}

		IEnumerator CoCloseMiniMap(bool bInstant=false)
		{
			// The open flag is cleared first. An open during the 0.5 s wait sets it again, and the
			// checks below then leave the contents visible.
			m_bOpened = false;
			CLobbyManager.THIS.ShowGamePause(false, true);
			CLobbyManager.THIS.ShowLobbyPause(false, true);

			m_OpenButton.sprite2D = m_btnOpen;
			if(bInstant)
			{
				Vector3 pos = transform.localPosition;
				pos.x = m_fPosClose;
				transform.localPosition = pos;

				if(!m_bOpened)
				{
					m_ScrollView.gameObject.SetActive(false);
					m_BG.gameObject.SetActive(false);
				} 
			}
			else
			{
				LeanTween.moveLocalX(gameObject, m_fPosClose, 0.35f).setEase(LeanTweenType.easeInCubic);
				yield return new WaitForSeconds(0.5f);
				if(!m_bOpened)
				{
					m_ScrollView.gameObject.SetActive(false);
					m_BG.gameObject.SetActive(false);
				} 
			}
		}

		void UpdateMyInfo()
		{
			if(CFriendManager.IsConnectedAndPrepared)
			{
				// Level 47 gives 0 (mirrored) and level 48 gives 1. Level 0 gives -1 in C#, which
				// matches no case in Direction and leaves the scale unchanged.
				int iDirection = (CUserInfo.Instance.LastCompleteLevelNo - 1) % 2;

				GameObject objTemp = NGUITools.AddChild(m_ScrollView.gameObject, m_MiniMapFriend);
                CMiniMapFriend friend = objTemp.GetComponent<CMiniMapFriend>();
                friend.Picture = CUserInfo.Instance.Picture;
				friend.Direction = iDirection;

				// Level 47 maps to page 1, slot 17, and level 30 to page 1, slot 0.
				int iPage = (int)(CUserInfo.Instance.LastCompleteLevelNo / 30.0f);
				int iIndex = CUserInfo.Instance.LastCompleteLevelNo - iPage * 30;

				float fPosX = m_lstMiniMapTower[iPage].m_tblPosX[iIndex];
		        float fPosY = m_lstMiniMapTower[iPage].m_tblPosY[iIndex];
		        Vector3 vecPosition = new Vector3(fPosX, fPosY);
				// The table values are in road-sprite space. Mapping them through world space puts
				// the marker in scroll-view space, where it is parented.
				vecPosition = m_lstMiniMapTower[iPage].m_spRoad.transform.TransformPoint(vecPosition);
				vecPosition = m_ScrollView.transform.InverseTransformPoint(vecPosition);
		        friend.transform.localPosition = vecPosition;
			}
			else
			{
				int iDirection = (CUserInfo.Instance.LastCompleteLevelNo - 1) % 2;

				GameObject objTemp = NGUITools.AddChild(m_ScrollView.gameObject, m_MiniMapFriend);
                CMiniMapFriend friend = objTemp.GetComponent<CMiniMapFriend>();
                friend.Picture = CLobbyManager.THIS.spMyPicture;
				friend.Direction = iDirection;

				int iPage = (int)(CUserInfo.Instance.LastCompleteLevelNo / 30.0f);
				int iIndex = CUserInfo.Instance.LastCompleteLevelNo - iPage * 30;

				float fPosX = m_lstMiniMapTower[iPage].m_tblPosX[iIndex];
		        float fPosY = m_lstMiniMapTower[iPage].m_tblPosY[iIndex];
		        Vector3 vecPosition = new Vector3(fPosX, fPosY);
				vecPosition = m_lstMiniMapTower[iPage].m_spRoad.transform.TransformPoint(vecPosition);
				vecPosition = m_ScrollView.transform.InverseTransformPoint(vecPosition);
		        friend.transform.localPosition = vecPosition;
			}
		}

		void UpdateFriendsInfo()
		{
			if(!CFriendManager.IsConnectedAndPrepared)
			{
				return;
			}
			
			// Scans levels 1 to 200 and places one marker for each level that has a top friend.
			// The player's own level is skipped, because UpdateMyInfo draws that marker.
			for(int i=1; i<=200; i++)
			{
				if(i == CUserInfo.Instance.LastCompleteLevelNo)
					continue;

				CFriendInfoEx vCFriendInfoEx;

				if(!CFriendManager.GetTopFriendInfoExLevel(i, out vCFriendInfoEx))
				{
					continue;
				}

				if(null == vCFriendInfoEx)
					continue;

				int iDirection = (i - 1) % 2;

				GameObject objTemp = NGUITools.AddChild(m_ScrollView.gameObject, m_MiniMapFriend);
				CMiniMapFriend friend = objTemp.GetComponent<CMiniMapFriend>();

				if(null != vCFriendInfoEx.picture)
				{
					friend.Picture = vCFriendInfoEx.picture;
				}
				else
				{
					// Friends with no picture get the placeholder sprite.
					friend.Picture = CLobbyManager.THIS.spFriendNull;
				}

				friend.Direction = iDirection;

				int iPage = (int)(i / 30.0f);
				int iIndex = i - iPage * 30;

				float fPosX = m_lstMiniMapTower[iPage].m_tblPosX[iIndex];
				float fPosY = m_lstMiniMapTower[iPage].m_tblPosY[iIndex];
				Vector3 vecPosition = new Vector3(fPosX, fPosY);
				vecPosition = m_lstMiniMapTower[iPage].m_spRoad.transform.TransformPoint(vecPosition);
				vecPosition = m_ScrollView.transform.InverseTransformPoint(vecPosition);
				friend.transform.localPosition = vecPosition;
			}
		}

		void SetPosition(int iLevelNo)
		{
			// Clamps to two below the level count; with 95 levels, anything above 93 becomes 93.
			if(iLevelNo > CLevelManager.Instance.m_LobbyData.levelCount - 2)
			{
				iLevelNo = CLevelManager.Instance.m_LobbyData.levelCount - 2;
			}


			int iPage = (int)(iLevelNo / 30.0f);
			int iIndex = iLevelNo - (iPage * 30);
			
			// Earlier pages are filled fully, later pages are left empty, and the current page is
			// filled up to its slot. Level 47 fills page 0, fills page 1 up to slot 17 and empties
			// pages 2 onward.
			for(int i=iPage-1; 0<=i; i--)
			{
				m_lstMiniMapTower[i].FillPath(30);
			}
			
			for(int i=iPage+1; i<m_lstMiniMapTower.Count; i++)
			{
				m_lstMiniMapTower[i].FillPath(0);
			}
			
			m_lstMiniMapTower[iPage].FillPath(iIndex);
			
			float fPosX = m_lstMiniMapTower[iPage].m_tblPosX[iIndex];
            float fPosY = m_lstMiniMapTower[iPage].m_tblPosY[iIndex];

			Vector3 vecPosition = new Vector3(fPosX, fPosY);
			vecPosition = m_lstMiniMapTower[iPage].m_spRoad.transform.TransformPoint(vecPosition);
			vecPosition = m_ScrollView.transform.InverseTransformPoint(vecPosition);
			m_Head.transform.localPosition = vecPosition;

			Vector3 vecOffset = Vector3.zero;
			vecOffset.y = vecPosition.y;
			// A head at y=300 moves the scroll view to -300 and the clip offset to 300, so the
			// clipped region follows the content. A head below 0 leaves both at 0.
			if(0 > vecOffset.y)
				vecOffset.y = 0;
			else
				vecOffset.y *= -1;
			m_ScrollView.transform.localPosition = vecOffset;

			Vector2 vecClip = m_ScrollPanel.clipOffset;
			vecClip.x = -vecOffset.x;
			vecClip.y = -vecOffset.y;
			m_ScrollPanel.clipOffset = vecClip;
			m_ScrollView.UpdateScrollbars(false);
		}

		/// <summary>
		/// Expects a point in scroll-view space, as CMiniMapTower.OnClick provides.
		/// </summary>
		public int GetLevelNoByPos(Vector3 posMouse)
		{
			int iLevelNo = 30;

			// Y축에 해당하는 페이지를 찾는다.
			float fPosY = posMouse.y;
			// Tower i spans y from i*512-512 up to i*512. Truncation toward zero sends a point
			// slightly below -512 to tower 0, and points above the top tower are clamped to the
			// last one.
			int iTowerIndex = (int)((fPosY + 512.0f) / 512.0f);
			if(iTowerIndex > m_lstMiniMapTower.Count - 1)
			{
				iTowerIndex = m_lstMiniMapTower.Count - 1;
			} 
			// Subtracts the tower's centre, i*512-256, to get a tower-local y.
			fPosY = fPosY - iTowerIndex * 512.0f + 256.0f;

			// The first slot whose table y is at or above the point wins. For y=300 this gives
			// tower 1, local y 44 and slot 18 (52), which is level 48. A point above every slot
			// keeps the 30 and lands on the first level of the next page.
			for(int i=0; i<30; i++)
			{
				if(fPosY <= m_lstMiniMapTower[iTowerIndex].m_tblPosY[i])
				{
					iLevelNo = i;
					break;
				}
			}

			iLevelNo += iTowerIndex * 30;

			if(iLevelNo > CLevelManager.Instance.m_LobbyData.levelCount - 2)
			{
				iLevelNo = CLevelManager.Instance.m_LobbyData.levelCount - 2;
			}

			Debug.LogFormat("GetLevelNoByPos : Pos={0}, LevelNo={1}", posMouse, iLevelNo);
			return iLevelNo;
		}
    #endregion
}
