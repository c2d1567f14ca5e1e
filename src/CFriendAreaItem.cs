/*
 * Fills one row of a friend ranking list. Each property setter stores its value and writes it
 * straight into a child label or sprite, so OnEnable must have found the children first. Setting
 * Index numbers the row from one, puts a special sprite on the top three, and alternates the row
 * tint.
 */
using UnityEngine;

public class CFriendAreaItem : MonoBehaviour
{
    private CGameManager m_gm;

    private UILabel m_lbLevel;
    private UILabel m_lbName;

    private UI2DSprite m_spPicture;

    private UILabel m_lbIndexNumber;
    private UI2DSprite m_spIndexNumber;

    private Color32 m_ItemColorTintRED;
    private Color32 m_ItemColorTintWHITE;

    private int m_iIndex;
    private int m_iLevel;
    private string m_strName;
    private string m_strPictureSpriteName;

    public int Level
    {
        get
        {
            return m_iLevel;
        }
        set
        {
            m_iLevel = value;
            m_lbLevel.text = m_iLevel.ToString();
        }
    }
    
    public string Name
    {
        get
        {
            return m_strName;
        }
        set
        {
            m_strName = value;
            m_lbName.text = m_strName;
        }
    }

    public string Picture
    {
        get
        {
            return m_strPictureSpriteName;
        }
        set
        {
            m_strPictureSpriteName = value;
            // The sprite is fetched by name from the asset bundle manager every time Picture is
            // set.
            m_spPicture.sprite2D = CAssetBundleManager.GetSprite(m_strPictureSpriteName);
        }
    }

    public int Index
    {
        get
        {
            return m_iIndex;
        }
        set
        {
            m_iIndex = value;

            // Index is zero-based while the shown rank is one-based; for example, Index 0 shows 1
            // with the first-place sprite.
            int iNum = m_iIndex + 1;

            m_lbIndexNumber.text = iNum.ToString();

            m_spIndexNumber.enabled = true;
            if (iNum == 1)
            {
                m_spIndexNumber.sprite2D = m_gm.spFont_Friend_First;
            }
            else if (iNum == 2)
            {
                m_spIndexNumber.sprite2D = m_gm.spFont_Friend_Second;
            }
            else if (iNum == 3)
            {
                m_spIndexNumber.sprite2D = m_gm.spFont_Friend_Third;
            }
            else
            {
                // The sprite is disabled for ranks above 3; a reused row enables it again above.
                m_spIndexNumber.enabled = false;
            }

            // The tint goes on the row's own sprite.
            UI2DSprite FriendTint = gameObject.GetComponent<UI2DSprite>();

            // Even ranks get m_ItemColorTintRED and odd ranks white; for example, ranks 1 and 3
            // are white, and ranks 2 and 4 are tinted.
            if (iNum % 2 == 0)
            {
                FriendTint.color = m_ItemColorTintRED;
            }
            else
            {
                FriendTint.color = m_ItemColorTintWHITE;
            }
        }
    }
    
    private void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
    }

    /// <summary>
    /// Tints and child references are rebuilt on every enable. Awake only finds the game manager,
    /// which Index needs for the top-three sprites.
    /// </summary>
    private void OnEnable()
    {
        m_ItemColorTintRED = new Color32(208, 108, 0, 255);
        m_ItemColorTintWHITE = new Color32(255, 255, 255, 255);
        
        m_lbLevel = this.transform.FindChild("RankLabel").GetComponent<UILabel>();
        m_lbName = this.transform.FindChild("NameLabel").GetComponent<UILabel>();
        
        m_spPicture = this.transform.FindChild("Friend").GetComponent<UI2DSprite>();
        
        m_lbIndexNumber = this.transform.FindChild("RankNumber").GetComponent<UILabel>();
        m_spIndexNumber = this.transform.FindChild("RankNumber").FindChild("123").GetComponent<UI2DSprite>();
    }
}
