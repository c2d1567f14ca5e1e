/*
 * Displays one friend row: ID, score, picture, and a star rating from zero to three. Child widgets
 * are found by name in OnEnable, so the setters work only after the row has been enabled at least
 * once; before that, the widget fields are null.
 */
using UnityEngine;

public class CTopFriends : MonoBehaviour {
    UILabel m_lbID;
    UILabel m_lbScore;
    UI2DSprite m_spPicture;
    UI2DSprite m_spStarScore1_Off;
    UI2DSprite m_spStarScore2_Off;
    UI2DSprite m_spStarScore3_Off;

    string m_strFriendID;
    int m_iScore;
    int m_iStarCount = 2;
    string m_strFriendPictureName;

    public string FriendID
    {
        get { return m_strFriendID; }
        set
        {
            m_strFriendID = value;
            m_lbID.text = m_strFriendID;
        }
    }

    public int FriendScore
    {
        get { return m_iScore; }
        set
        {
            m_iScore = value;
            m_lbScore.text = m_iScore.ToString();
        }
    }

    public string FriendPicture
    {
        get { return m_strFriendPictureName; }
        set
        {
            m_strFriendPictureName = value;
            // The sprite is fetched by name from the asset bundle manager every time the picture
            // name is set.
            m_spPicture.sprite2D = CAssetBundleManager.GetSprite(m_strFriendPictureName);
        }
    }

    /// <summary>
    /// Each star has an "Off" sprite laid over it, and a count of n hides the first n of them, so 2
    /// leaves only the third dimmed. Values outside 0 to 3 match no case and leave the sprites as
    /// they were, although the stored count still changes.
    /// </summary>
    public int StarCount {
        get { return m_iStarCount; }
        set 
        {
            m_iStarCount = value; 
            switch(m_iStarCount)
            {
            case 0 :
                m_spStarScore1_Off.gameObject.SetActive(true);
                m_spStarScore2_Off.gameObject.SetActive(true);
                m_spStarScore3_Off.gameObject.SetActive(true);
                break;
            case 1 :
                m_spStarScore1_Off.gameObject.SetActive(false);
                m_spStarScore2_Off.gameObject.SetActive(true);
                m_spStarScore3_Off.gameObject.SetActive(true);
                break;
            case 2 :
                m_spStarScore1_Off.gameObject.SetActive(false);
                m_spStarScore2_Off.gameObject.SetActive(false);
                m_spStarScore3_Off.gameObject.SetActive(true);     
                break;
            case 3 :
                m_spStarScore1_Off.gameObject.SetActive(false);
                m_spStarScore2_Off.gameObject.SetActive(false);
                m_spStarScore3_Off.gameObject.SetActive(false);     
                break;  
            }
        }
    }    

    void OnEnable() {
        m_lbID = transform.FindChild("IDLabel").GetComponent<UILabel>();
        m_lbScore = transform.FindChild("ScoreLabel").GetComponent<UILabel>();
        m_spPicture = transform.FindChild("Picture").GetComponent<UI2DSprite>();
        m_spStarScore1_Off = transform.FindChild("ScoreStar1").FindChild("Off").GetComponent<UI2DSprite>();
        m_spStarScore2_Off = transform.FindChild("ScoreStar2").FindChild("Off").GetComponent<UI2DSprite>();
        m_spStarScore3_Off = transform.FindChild("ScoreStar3").FindChild("Off").GetComponent<UI2DSprite>();
        // Every enable shows the stored count again; a row whose count was never set shows two stars.
        StarCount = m_iStarCount;
    }
}
