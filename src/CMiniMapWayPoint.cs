/*
 * A level marker on the minimap: its label shows "LV" and the level, and a click asks the lobby
 * manager to move to that level.
 */
using UnityEngine;

public class CMiniMapWayPoint : MonoBehaviour 
{
	#region Instance Fields

	private int m_iWayPointLevel;
	#endregion
    
    #region Extension Methods
    #endregion
    
    #region Private Methods
		void Awake()
		{

		}
    #endregion
    
    #region Public Methods
        public int WayPointLevel
        {
        	set
        	{
        		// Setting the level also rewrites the label, so 30 shows "LV 30".
        		m_iWayPointLevel = value;
				transform.FindChild("Label").GetComponent<UILabel>().text = "LV " + m_iWayPointLevel.ToString();
        	}
        	
        	get
        	{
        		return m_iWayPointLevel;
        	}
        }
        
        void OnClick()
        {
			CLobbyManager.THIS.OnMoveToLevelPosition(m_iWayPointLevel);
		}
    #endregion
}
