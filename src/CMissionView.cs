/*
 * Shows the level's goal by enabling one of four child panels (score, percent, treasure or set)
 * and writing a localized message and target into that panel's labels. MissionName must be set
 * before MissionTargetCount: the first picks the panel and binds the labels, and the second
 * formats text according to the chosen type.
 */
using UnityEngine;

public class CMissionView : MonoBehaviour {

    Transform ScoreMission;
    Transform PercentMission;
    Transform TreasureMission;
    Transform SetMission;

    UILabel m_lbMissionMessage;
    UILabel m_lbMissionTargetCount;

    int m_iMissionType;

    string m_strMissionName;
    int m_iMissionTargetCount;

	/// <summary>
	/// Only the four panels are found here; their labels are bound later by MissionName.
	/// </summary>
	void Awake()
    {
        ScoreMission = transform.FindChild("ScoreMission");
        PercentMission= transform.FindChild("PercentMission");
        TreasureMission= transform.FindChild("TreasureMission");
        SetMission = transform.FindChild("SetMission");
    }

    /// <summary>
    /// Setting the same name again reapplies the panel visibility and the label lookups.
    /// </summary>
    public string MissionName
    {
        set
        {
            m_strMissionName = value;
            // An unrecognized name keeps the previous type, which is 0 on a fresh view, so the
            // score panel is shown.
            switch (m_strMissionName)
            {
                case "score":
                    m_iMissionType = 0;
                    break;
                case "percent":
                    m_iMissionType = 1;
                    break;
                case "treasure":
                    m_iMissionType = 2;
                    break;
                case "set":
                    m_iMissionType = 3;
                    break;
            }

            // Each case shows its own panel, hides the other three and rebinds both labels to that
            // panel's MissionMessage and MissionTarget children.
            switch (m_iMissionType)
            {
                case 0:
                    {
                        ScoreMission.gameObject.SetActive(true);
                        PercentMission.gameObject.SetActive(false);
                        TreasureMission.gameObject.SetActive(false);
                        SetMission.gameObject.SetActive(false);

                        m_lbMissionMessage = ScoreMission.FindChild("MissionMessage").GetComponent<UILabel>();
                        m_lbMissionTargetCount = ScoreMission.FindChild("MissionTarget").GetComponent<UILabel>();
                    }
                    break;
                case 1:
                    {
                        ScoreMission.gameObject.SetActive(false);
                        PercentMission.gameObject.SetActive(true);
                        TreasureMission.gameObject.SetActive(false);
                        SetMission.gameObject.SetActive(false);

                        m_lbMissionMessage = PercentMission.FindChild("MissionMessage").GetComponent<UILabel>();
                        m_lbMissionTargetCount = PercentMission.FindChild("MissionTarget").GetComponent<UILabel>();
                    }
                    break;
                case 2:
                    {
                        ScoreMission.gameObject.SetActive(false);
                        PercentMission.gameObject.SetActive(false);
                        TreasureMission.gameObject.SetActive(true);
                        SetMission.gameObject.SetActive(false);

                        m_lbMissionMessage = TreasureMission.FindChild("MissionMessage").GetComponent<UILabel>();
                        m_lbMissionTargetCount = TreasureMission.FindChild("MissionTarget").GetComponent<UILabel>();
                    }
                    break;
                case 3:
                    {
                        ScoreMission.gameObject.SetActive(false);
                        PercentMission.gameObject.SetActive(false);
                        TreasureMission.gameObject.SetActive(false);
                        SetMission.gameObject.SetActive(true);

                        m_lbMissionMessage = SetMission.FindChild("MissionMessage").GetComponent<UILabel>();
                        m_lbMissionTargetCount = SetMission.FindChild("MissionTarget").GetComponent<UILabel>();
                    }
                    break;
            }
        }
    }

    public int MissionTargetCount
    {
        set
        {
            m_iMissionTargetCount = value;

            // Relies on the type and labels bound by MissionName; setting the count first leaves
            // the labels null.
            switch (m_iMissionType)
            {
                case 0:
                    {
                        // The score target fills the localized format and the target label, both
                        // using the custom pattern # ##0.
                        m_lbMissionMessage.text = string.Format(Localization.Get("Mission_Score"), m_iMissionTargetCount.ToString("# ##0"));
                        m_lbMissionTargetCount.text = m_iMissionTargetCount.ToString("# ##0");
                    }
                    break;
                case 1:
                    {
                        // The percent goal shows fixed text and leaves the target label unchanged,
                        // so the count is not displayed.
                        m_lbMissionMessage.text = Localization.Get("ClearALLBlocks");
                    }
                    break;
                case 2:
                    {
                        // Exactly 1 selects the singular key Mission_Treasure; any other count,
                        // including 0, uses Mission_Treasures.
                        if (m_iMissionTargetCount == 1)
                            m_lbMissionMessage.text = string.Format(Localization.Get("Mission_Treasure"), m_iMissionTargetCount.ToString("# ##0"));
                        else
                            m_lbMissionMessage.text = string.Format(Localization.Get("Mission_Treasures"), m_iMissionTargetCount.ToString("# ##0"));

                        // Unlike the score case, the target label shows the count without the #
                        // ##0 pattern.
                        m_lbMissionTargetCount.text = m_iMissionTargetCount.ToString();

                    }
                    break;
                case 3:
                    {
                        // Same singular and plural choice as the treasure case, using Mission_Set
                        // and Mission_Sets.
                        if (m_iMissionTargetCount == 1)
                            m_lbMissionMessage.text = string.Format(Localization.Get("Mission_Set"), m_iMissionTargetCount.ToString("# ##0"));
                        else
                            m_lbMissionMessage.text = string.Format(Localization.Get("Mission_Sets"), m_iMissionTargetCount.ToString("# ##0"));

                        m_lbMissionTargetCount.text = m_iMissionTargetCount.ToString();
                    }
                    break;
            }             
        }                    
    }                        
}
