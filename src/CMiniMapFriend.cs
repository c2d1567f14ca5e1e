/*
 * A minimap marker for a friend or the player: it sets the portrait on its Picture child and faces
 * left or right.
 */
using UnityEngine;

public class CMiniMapFriend : MonoBehaviour 
{
	#region Instance Fields

		private int m_iDirection;

	#endregion
    
    #region Extension Methods
    #endregion
    
    #region Private Methods
    #endregion
    
    #region Public Methods
        
        public Sprite Picture
        {
            set
            {
				transform.FindChild("Picture").GetComponent<UI2DSprite>().sprite2D = value;
            }
        }
       
		public int Direction
		{
			set
			{
				m_iDirection = value;
				switch(m_iDirection)
				{
				// Direction 0 mirrors the marker and then mirrors Picture again. The two flips
				// cancel, so the portrait is not reversed while the marker faces the other way.
				case 0:
					transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
					transform.FindChild("Picture").localScale = new Vector3(-1.0f, 1.0f, 1.0f);
					break;
				case 1:
					transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					transform.FindChild("Picture").localScale = new Vector3(1.0f, 1.0f, 1.0f);
					break;
				}
			}
		}
		
    #endregion
}
