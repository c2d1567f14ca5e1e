/*
 * Drives the popup shown before a level starts, which has two faces. Mission view 1 shows the
 * level number, mission, stars and top friends; mission view 2 shows booster slots, a friend slot
 * and booster text. Refresh fills face 1 from CLevelManager's current level data and shows it.
 * OnReady flips to face 2 with a short rotation, while DoReady switches at once. OnOk starts the
 * level through the lobby manager and OnCancel closes the popup.
 */
using JsonOrg;
using System.Collections;
using UnityEngine;

public class COpenLevelPanel : MonoBehaviour
{
    UILabel m_lbLevelNo;
    public CLevelTopFriendsPanel m_CLevelTopFriendsPanel;
    UI2DSprite m_spFriendPicture;

    Transform m_MissionView1;
    Transform m_MissionView2;
    CMissionView m_MissionView;
    UILabel m_BoosterText;

    // 별 추가.
    Transform m_Star1;
    Transform m_Star1_On;
    Transform m_Star2;
    Transform m_Star2_On;
    Transform m_Star3;
    Transform m_Star3_On;

    int m_iLevelNo;
    bool bOnclicked = false;

    /// <summary>
    /// Lights the first 1, 2 or 3 stars; any other value, including 0 or more than 3, turns all
    /// three off.
    /// </summary>
    public int StarCount
    {
        set
        {
            switch (value)
            {
                case 1:
                    m_Star1_On.gameObject.SetActive(true);
                    m_Star2_On.gameObject.SetActive(false);
                    m_Star3_On.gameObject.SetActive(false);
                    break;
                case 2:
                    m_Star1_On.gameObject.SetActive(true);
                    m_Star2_On.gameObject.SetActive(true);
                    m_Star3_On.gameObject.SetActive(false);
                    break;
                case 3:
                    m_Star1_On.gameObject.SetActive(true);
                    m_Star2_On.gameObject.SetActive(true);
                    m_Star3_On.gameObject.SetActive(true);
                    break;
                default:
                    m_Star1_On.gameObject.SetActive(false);
                    m_Star2_On.gameObject.SetActive(false);
                    m_Star3_On.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Setting also writes the number to the title label, so Awake must have run first.
    /// </summary>
    public int LevelNo
    {
        set
        {
            m_iLevelNo = value;
            m_lbLevelNo.text = m_iLevelNo.ToString();
        }
        get
        {
            return m_iLevelNo;
        }
    }

    public void CheckFacebookLogin()
    {
    }

    void Awake()
    {
        m_lbLevelNo = transform.FindChild("TitleBar").FindChild("LevelNo").GetComponent<UILabel>();

        m_MissionView1 = transform.FindChild("BG2").FindChild("MissionView1");
        m_MissionView2 = transform.FindChild("BG2").FindChild("MissionView2");
        m_MissionView = m_MissionView1.FindChild("MissionView").GetComponent<CMissionView>();
        // 별.
        m_Star1 = transform.FindChild("Star1");
        // Each StarN child holds a nested StarN object, which is the lit state that StarCount
        // toggles.
        m_Star1_On = m_Star1.FindChild("Star1");
        m_Star2 = transform.FindChild("Star2");
        m_Star2_On = m_Star2.FindChild("Star2");
        m_Star3 = transform.FindChild("Star3");
        m_Star3_On = m_Star3.FindChild("Star3");


        m_BoosterText = m_MissionView2.FindChild("NormalMode").FindChild("BoosterText").FindChild("Label").GetComponent<UILabel>();
    }

    void OnEnable()
    {
        // Clears any rotation a previous flip left on either face, so both start flat.
        m_MissionView1.rotation = Quaternion.identity;
        m_MissionView2.rotation = Quaternion.identity;
    }

    void Start()
    {
        m_MissionView1.gameObject.SetActive(true);
        m_MissionView2.gameObject.SetActive(false);
    }

    public void Refresh()
    {
        if (false == gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        CInventory.Instance.Refresh(false);

        m_MissionView1.gameObject.SetActive(true);
        m_MissionView2.gameObject.SetActive(false);

        m_MissionView1.rotation = Quaternion.identity;
        m_MissionView2.rotation = Quaternion.identity;

        // Without level data the popup stays on face 1, with its earlier labels and friends panel
        // untouched.
        if (null == CLevelManager.Instance.m_LevelData)
        {
            return;
        }
        LevelNo = CLevelManager.Instance.m_LevelData.level;
        m_MissionView.MissionName = CLevelManager.Instance.MissionName;
        m_MissionView.MissionTargetCount = CLevelManager.Instance.MissionTargetCount;

        // 별 카운팅.
        StarCount = CUserInfo.Instance.GetLevelStarCount(LevelNo);

        CheckFacebookLogin();

        CheckTutorialMode();

        // The friends panel is refreshed with the level number just set above.
        m_CLevelTopFriendsPanel.Refresh(LevelNo);
    }

    public void RefreshBoosterInfo()
    {
        // All five booster slots under NormalMode reload their info, and the paths are looked up
        // on every call.
        m_MissionView2.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot1").GetComponent<CBoosterSlot>().LoadSlotInfo();
        m_MissionView2.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot2").GetComponent<CBoosterSlot>().LoadSlotInfo();
        m_MissionView2.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot3").GetComponent<CBoosterSlot>().LoadSlotInfo();
        m_MissionView2.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot4").GetComponent<CBoosterSlot>().LoadSlotInfo();
        m_MissionView2.FindChild("NormalMode").FindChild("BoosterArea").FindChild("BoosterSlot5").GetComponent<CBoosterSlot>().LoadSlotInfo();
    }

    public void RefreshFriendToolSlot()
    {
        m_MissionView2.FindChild("NormalMode").FindChild("FriendSelectSlot").GetComponent<CFriendSelectSlot>().Refresh();
    }

    void CheckTutorialMode()
    {
    }

    public void OnReady()
    {
        StartCoroutine(CoReady());
    }

    /// <summary>
    /// Used after a slot is opened to return to face 2 without animation.
    /// </summary>
    public void DoReady()
    {
        m_MissionView1.gameObject.SetActive(false);
        m_MissionView2.gameObject.SetActive(true);
        m_MissionView2.rotation = Quaternion.identity;
    }

    IEnumerator CoReady()
    {
        // Face 1 turns to 90 degrees, edge-on, over 0.15 s and is hidden once that time has
        // passed.
        LeanTween.rotateY(m_MissionView1.gameObject, 90, 0.15f);
        yield return new WaitForSeconds(0.15f);
        m_MissionView1.gameObject.SetActive(false);

        // Face 2 starts edge-on at 90 degrees on Y and turns back by -90 about the up axis, so the
        // flip looks continuous.
        Quaternion rot = m_MissionView2.rotation;
        rot.eulerAngles = new Vector3(0, 90, 0);
        m_MissionView2.rotation = rot;

        m_MissionView2.gameObject.SetActive(true);
        LeanTween.rotateAround(m_MissionView2.gameObject, Vector3.up, -90, 0.15f);
        yield return new WaitForSeconds(0.15f);
        // Snaps to identity after the tween time so that any leftover angle is removed.
        m_MissionView2.rotation = Quaternion.identity;

        // Booster text set by ShowBoosterMessage is cleared each time the popup flips to face 2.
        m_BoosterText.text = string.Empty;
    }
    public void OnOk()
    {
        CLobbyManager.THIS.StartGameLevel();
    }

    public void OnCancel()
    {
        CLobbyManager.THIS.ShowOpenLevelPanel(false);
    }

    public void SendMessageClicked(JsonObject parameter, GameObject modeObj)
    {
        StartCoroutine(CoSendMessageClicked(parameter, modeObj));
    }
    public IEnumerator CoSendMessageClicked(JsonObject parameter, GameObject modeObj)
    {
        // bOnclicked blocks a second entry while this coroutine is running.
        if (bOnclicked) yield break;
        bOnclicked = true;
        // The sent-heart text is built from the localized format and the parameter's "Name"
        // string; then the completion panel is shown and modeObj is hidden.
        CLobbyManager.THIS.ICompleteHeartSendPanel.Message = string.Format(Localization.Get("Youhavesentaheartto"), parameter.GetString("Name"));
        CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.ICompleteHeartSendPanel.gameObject, true, false);
        modeObj.SetActive(false);
        bOnclicked = false;
    }

    public void ShowBoosterMessage(CBoardManager.eItemId BoosterId)
    {
        m_BoosterText.text = CInventory.Instance.BoosterTxt(BoosterId);
    }
}
