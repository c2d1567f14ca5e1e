/*
 * One 30-level page of the minimap. Awake builds three 30-slot tables: the road fill fraction for
 * each slot, and the x and y of each slot in road-sprite space. CMiniMap reads these tables to
 * place markers and to resolve clicks. FillPath sets how far the road is drawn and shows one of
 * four masks at fixed slots. A click maps the mouse into the parent's space and hands it to the
 * lobby manager.
 */
using UnityEngine;

public class CMiniMapTower : MonoBehaviour 
{
	#region Instance Fields
	
		Camera UICamera;

		Transform m_Parent;

		UI2DSprite m_Mask10;
		UI2DSprite m_Mask16;
		UI2DSprite m_Mask21;
		UI2DSprite m_Mask28;

	    
	    [HideInInspector] public UI2DSprite m_spRoad;
	    [HideInInspector] public float[] m_tblFillPath;
	    [HideInInspector] public float[] m_tblPosX;
	    [HideInInspector] public float[] m_tblPosY;
	#endregion
    
    #region Extension Methods
    #endregion
    
    #region Private Methods
    
        void Awake()
        {
            UICamera = GameObject.Find("UI Root").transform.FindChild("UICamera").GetComponent<Camera>();
            m_spRoad = transform.FindChild("Road").GetComponent<UI2DSprite>();
            
			m_Mask10 = m_spRoad.transform.FindChild("Mask10").GetComponent<UI2DSprite>();
			m_Mask16 = m_spRoad.transform.FindChild("Mask16").GetComponent<UI2DSprite>();
			m_Mask21 = m_spRoad.transform.FindChild("Mask21").GetComponent<UI2DSprite>();
			m_Mask28 = m_spRoad.transform.FindChild("Mask28").GetComponent<UI2DSprite>();

            // Slot i fills about i/30 of the road, so slot 15 gives 0.5.
            m_tblFillPath = new float[] {0.0f, 0.033f, 0.067f, 0.1f, 0.133f, 0.167f,
                            0.2f, 0.233f, 0.267f, 0.3f, 0.333f, 0.367f,
                            0.4f, 0.433f, 0.467f, 0.5f, 0.533f, 0.567f, 
                            0.6f, 0.633f, 0.667f, 0.7f, 0.733f, 0.767f, 
                            0.8f, 0.833f, 0.867f, 0.9f, 0.933f, 0.967f};

            m_tblPosX = new float[] {-33.0f, -33.0f, -31.0f, -16.0f, 6.0f, 27.0f, 32.0f, 32.0f, 
                             32.0f, 32.0f, 22.0f, 3.0f, 1.0f, 22.0f, 24.0f, 24.0f, 10.0f, 
                             -38.0f, -38.0f, -38.0f, -38.0f, -17.0f, 1.0f, 1.0f, 32.0f, 38.0f, 
                             38.0f, 30.0f, 0.0f, -32.0f};

            // Y rises with each slot, from -256 to 239. The click lookup depends on this order
            // when it picks the first slot at or above a point.
            m_tblPosY = new float[] {-256.0f, -239.0f, -221.0f, -204.0f, -187.0f, -170.0f, -153.0f, -136.0f, 
                             -118.0f, -102.0f, -85.0f, -67.0f, -51.0f, -34.0f, -16.0f, 1.0f, 17.0f, 
                             35.0f, 52.0f, 69.0f, 86.0f, 102.0f, 120.0f, 137.0f, 154.0f, 171.0f, 
                             188.0f, 205.0f, 221.0f, 239.0f};
                
        }
		
		void OnClick()
		{
			Vector3 posMouse = UICamera.ScreenToWorldPoint(Input.mousePosition);
			// The parent is cached on the first click and reused afterwards.
			if(null == m_Parent)
			{
				m_Parent = transform.parent;
			}
			if( null != m_Parent )
			{
				posMouse = m_Parent.InverseTransformPoint(posMouse);
				CLobbyManager.THIS.OnClickMiniMap(posMouse);
			}
        }        
    #endregion 
    
    #region Public Methods
       
        public void FillPath(int iLevel)
        {
        	m_Mask10.gameObject.SetActive(false);
			m_Mask16.gameObject.SetActive(false);
			m_Mask21.gameObject.SetActive(false);
			m_Mask28.gameObject.SetActive(false);

        	// A value of 30 or more draws the road in full, as for completed pages; 0 draws it
        	// empty.
        	if(30 <= iLevel)
			{
				m_spRoad.fillAmount = 1.0f;
			}
			else
			{
				m_spRoad.fillAmount = m_tblFillPath[iLevel];

				// A mask shows only at exactly slot 10, 16, 21 or 28; all masks were hidden above.
				switch(iLevel)
				{
				case 10:
					m_Mask10.gameObject.SetActive(true);
					break;
				case 16:
					m_Mask16.gameObject.SetActive(true);
					break;
				case 21:
					m_Mask21.gameObject.SetActive(true);
					break;
				case 28:
					m_Mask28.gameObject.SetActive(true);
					break;
				}
			}
        }
    #endregion
}
