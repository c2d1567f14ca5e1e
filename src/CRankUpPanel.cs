/*
 * Shows a rank-up result by writing numbers straight into child labels that Awake finds. Because
 * of that, the UserRank, DiamondReward and HeartReward setters only work once Awake has run. Each
 * enable resets the diamond reward to 1, while the heart reward keeps its last value. OnCancel
 * clears the public IsOnWork flag.
 */
using UnityEngine;

public class CRankUpPanel : MonoBehaviour
{
    private UILabel m_lbUserRank;
    private UILabel m_lbDiamondRewardValue;
    private UILabel m_lbHeartRewardValue;
    private int m_iHeartReward;
    private int m_iDiamondReward;

    public int UserRank
    {
        set { m_lbUserRank.text = value.ToString(); }
    }

    public int DiamondReward
    {
        get { return m_iDiamondReward; }
        set
        {
            m_iDiamondReward = value;
            m_lbDiamondRewardValue.text = "+ " + m_iDiamondReward.ToString();
        }
    }

    public int HeartReward
    {
        get { return m_iHeartReward; }
        set
        {
            m_iHeartReward = value;
            m_lbHeartRewardValue.text = "+ " + m_iHeartReward.ToString();
        }
    }

    public bool IsOnWork = false;

    // Use this for initialization
    void Awake()
    {
        m_lbUserRank = transform.FindChild("RankLabel").GetComponent<UILabel>();
        m_lbHeartRewardValue = transform.FindChild("Heart").FindChild("RewardValueLabel").GetComponent<UILabel>();
        m_lbDiamondRewardValue = transform.FindChild("Diamond").FindChild("RewardValueLabel").GetComponent<UILabel>();
    }

    void OnEnable()
    {
        // This goes through the setter, so the label reads "+ 1" each time the panel is shown.
        DiamondReward = 1;
    }

    #region UIEvent

    public void OnCancel()
    {
        IsOnWork = false;
    }

    #endregion
}
