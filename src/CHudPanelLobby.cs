/*
 * Shows the lobby HUD, with rank and rank-progress gauge, gold, diamonds, heart count and heart
 * refill countdown, and slides the panel in or out. The property setters update the widgets: each
 * stores its value, then refreshes the matching labels and gauges. Awake finds the widgets by
 * child path, so setters work only after it; Start records the shown and hidden positions that
 * Show uses. UserRank must be set before UserRankExp, whose gauge starts from the exp captured by
 * the rank setter, and HeartCountMax before HeartCount, which is clamped to it.
 */
using UnityEngine;

public class CHudPanelLobby : MonoBehaviour
{
    private UILabel m_lbUserRank = null;
    private UILabel m_lbGoldPoint = null;
    private UILabel m_lbDiamondPoint = null;
    private UILabel m_lbHeartPoint = null;
    private UILabel m_lbHeartWaitingTime = null;

    /// <summary>
    /// Both gauges are driven through fillAmount, from 0 to 1.
    /// </summary>
    private UI2DSprite m_spLevelGauge = null;
    private UI2DSprite m_spHeartGauge = null;

    private Vector3 m_posShow = Vector3.zero;
    private Vector3 m_posHide = Vector3.zero;

    private int m_iUserRank = 0;
    /// <summary>
    /// Total exp at the previous rank, where the rank gauge starts from empty.
    /// </summary>
    private int m_iUserRankExpPrev = 0;
    private int m_iUserRankExp = 0;
    private int m_iGoldPoint = 0;
    private int m_iDiamondPoint = 0;
    /// <summary>
    /// Starts at -1 so a first assignment of 0 is not skipped by the setter's equality check and
    /// still writes the label.
    /// </summary>
    private int m_iHeartCount = -1;
    private int m_iHeartCountMax = 0;
    private long m_lHeartWaitingTime = 0;

    /// <summary>
    /// 1800 seconds, the full refill interval used to turn the remaining seconds into gauge fill.
    /// </summary>
    private float m_fHeartRefillTime = 30.0f * 60.0f;

    private bool m_bShow = true;

	/// <summary>
	/// Each lookup is a fixed child path; FindChild returns null for a missing child, so the
	/// chained GetComponent call then throws.
	/// </summary>
	void Awake()
    {
        m_lbUserRank = transform.FindChild("RankGauge").FindChild("UserRank").GetComponent<UILabel>();
        m_lbGoldPoint = transform.FindChild("GoldGauge").FindChild("GoldLabel").GetComponent<UILabel>();
        m_lbDiamondPoint = transform.FindChild("DiamondGauge").FindChild("DiamondLabel").GetComponent<UILabel>();
        m_lbHeartPoint = transform.FindChild("HeartSystem").FindChild("HeartPoint").GetComponent<UILabel>();
        m_lbHeartWaitingTime = transform.FindChild("HeartSystem").FindChild("HeartWaitingTime").GetComponent<UILabel>();

        m_spHeartGauge = transform.FindChild("HeartSystem").FindChild("Gauge").GetComponent<UI2DSprite>();
        m_spLevelGauge = transform.FindChild("RankGauge").FindChild("Gauge").GetComponent<UI2DSprite>();
	}	

    /// <summary>
    /// Also captures the previous rank's exp as the gauge base: rank 5 reads rank 4's entry, and a
    /// rank with no previous entry uses 0.
    /// </summary>
    public int UserRank
    {
        get { return m_iUserRank; }
        set 
        { 
            m_iUserRank = value;
            m_lbUserRank.text = m_iUserRank.ToString();

            if (true == CUserInfo.Instance.m_mapRankInfo.ContainsKey(m_iUserRank - 1))
            {
                m_iUserRankExpPrev = CUserInfo.Instance.m_mapRankInfo[m_iUserRank - 1].exp;
            }
            else
            {
                m_iUserRankExpPrev = 0;
            }
        }
    }

    /// <summary>
    /// Fill is progress within the current rank: with a previous total of 100, a next total of 300
    /// and exp 250, it is 150 / 200 = 0.75.
    /// </summary>
    public int UserRankExp
    {
        get { return m_iUserRankExp; }
        set 
        { 
            m_iUserRankExp = value;

            float fPercent = (float)(m_iUserRankExp - m_iUserRankExpPrev) / (float)(CUserInfo.Instance.UserRankExpNext - m_iUserRankExpPrev);
            m_spLevelGauge.fillAmount = fPercent;
        }
    }

    public int GoldPoint
    {
        get { return m_iGoldPoint; }
        set 
        { 
            m_iGoldPoint = value;

            // The space in the custom format is a literal before the last three digits, so 12345
            // shows as "12 345".
            m_lbGoldPoint.text = m_iGoldPoint.ToString("# ##0");
        }
    }

    public int DiamondPoint
    {
        get { return m_iDiamondPoint; }
        set 
        { 
            m_iDiamondPoint = value;

            m_lbDiamondPoint.text = m_iDiamondPoint.ToString("# ##0");
        }
    }

    /// <summary>
    /// Repeated values are ignored and larger values are clamped: 7 with a maximum of 5 stores 5.
    /// From 5 hearts up, the gauge fills and the timer reads "Full"; below that, only
    /// HeartWaitingTime updates them.
    /// </summary>
    public int HeartCount
    {
        get { return m_iHeartCount; }
        set 
        {
            if (m_iHeartCount == value)
            {
                return;
            }
            m_iHeartCount = (value < m_iHeartCountMax) ? value : m_iHeartCountMax;

            m_lbHeartPoint.text = m_iHeartCount.ToString();

            if (m_iHeartCount >= 5)
            {
                m_spHeartGauge.fillAmount = 1.0f;
                m_lbHeartWaitingTime.text = "Full";
            }
        }
    }

    public int HeartCountMax
    {
        get { return m_iHeartCountMax; }
        set { m_iHeartCountMax = value; }
    }

    /// <summary>
    /// Ignored while 5 or more hearts are shown. Remaining seconds become mm:ss and a gauge fill:
    /// 754 s shows "12:34" with fill (1800 - 754) / 1800, about 0.58.
    /// </summary>
    public long HeartWaitingTime
    {
        get { return m_lHeartWaitingTime; }
        set 
        { 
            if ( 5 <= HeartCount )
            {
                return;
            }

            m_lHeartWaitingTime = value;

            long lMinute = m_lHeartWaitingTime / 60;
            long lSecond = m_lHeartWaitingTime % 60;
            m_lbHeartWaitingTime.text = lMinute.ToString("D2") + ":" + lSecond.ToString("D2");

            float fPercent = (m_fHeartRefillTime - m_lHeartWaitingTime) / m_fHeartRefillTime;
            m_spHeartGauge.fillAmount = fPercent;
        }
    }

    /// <summary>
    /// The current position is the shown one; the hidden one keeps X and Z and moves Y to 600.
    /// </summary>
    void Start()
    {
        m_posShow = transform.localPosition;
        m_posHide = transform.localPosition;
        m_posHide.y = 600.0f;
    }

    /// <summary>
    /// Instant mode sets the position directly; otherwise LeanTween moves the panel there over 0.25
    /// s.
    /// </summary>
    public void Show(bool bShow, bool bInstant = false)
    {
        if (true == bShow)
        {
            if ( true == bInstant )
            {
                transform.localPosition = m_posShow;
            } 
            else 
            {
                LeanTween.moveLocal(gameObject, m_posShow, 0.25f);
            }
        } 
        else 
        {
            if ( true == bInstant )
            {
                transform.localPosition = m_posHide;
            } 
            else 
            {
                LeanTween.moveLocal(gameObject, m_posHide, 0.25f);
            }
        }
    }	
}
