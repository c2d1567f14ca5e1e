/*
 * Drives the in-level options panel: five on/off toggles plus quit, retry and continue buttons.
 * Refresh loads each toggle from CConfigEx through its property setter. Each button handler flips
 * a property. Every setter updates its "Off" sprite and writes back to CConfigEx, and the BGM and
 * SoundEffect setters also push the value to CBoardManager.
 */
using UnityEngine;
using KiiCorp.Cloud.Storage;

public class COption_LevelPanel : MonoBehaviour
{
    CGameManager m_gm;

    UI2DSprite m_spOFFBGM;
    UI2DSprite m_spOFFSoundEffect;
    UI2DSprite m_spOFFPushAlarm;
    UI2DSprite m_spOFFHeart;
    UI2DSprite m_spOFFFriend;

    /// <summary>
    /// These start true, but Awake does not apply them to the sprites. The sprites match the state
    /// only after Refresh or a setter has run.
    /// </summary>
    bool m_bBGM = true;
    bool m_bSoundEffect = true;
    bool m_bPushAlarm = true;
    bool m_bHeart = true;
    
    bool m_bFriend = true;

    void Awake()
    {
        m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();

        // Each Off sprite lives at <Row>/Button/Off. Renaming any of these children makes its
        // lookup fail in Awake.
        m_spOFFBGM = transform.FindChild("BGM").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
        m_spOFFSoundEffect = transform.FindChild("Sound").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();

        m_spOFFPushAlarm = transform.FindChild("Alarm").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
        m_spOFFHeart = transform.FindChild("Heart").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
        m_spOFFFriend = transform.FindChild("Friend").FindChild("Button").FindChild("Off").GetComponent<UI2DSprite>();
    }

    public void Refresh()
    {
        // Going through the setters keeps the sprites in sync. It also writes the same values back
        // to CConfigEx and re-sends music and sound to the board manager.
        BGM = CConfigEx.Instance.BGM;
        SoundEffect = CConfigEx.Instance.SoundEffect;
        Friend = CConfigEx.Instance.ShowFriends;
        PushAlarm = CConfigEx.Instance.PushAlarm;
        Heart = CConfigEx.Instance.HeartMessage;
    }

    public bool BGM
    {
        get { return m_bBGM; }
        set
        {
            m_bBGM = value;

            // The Off sprite is visible exactly when the setting is false.
            m_spOFFBGM.gameObject.SetActive(!m_bBGM);

            CConfigEx.Instance.BGM = m_bBGM;
            // Only music and sound are forwarded to the board manager. Push alarm, heart and
            // friend settings are stored only in CConfigEx.
            CBoardManager.THIS.BGM = m_bBGM;
        }
    }

    public void OnBGMButton()
    {
        BGM = !BGM;
    }

    public bool SoundEffect
    {
        get { return m_bSoundEffect; }
        set
        {
            m_bSoundEffect = value;

            m_spOFFSoundEffect.gameObject.SetActive(!m_bSoundEffect);

            CConfigEx.Instance.SoundEffect = m_bSoundEffect;
            CBoardManager.THIS.SoundEffect = m_bSoundEffect;
        }
    }

    public void OnSoundEffectButton()
    {
        SoundEffect = !SoundEffect;
    }

    public bool PushAlarm
    {
        get { return m_bPushAlarm; }
        set
        {
            m_bPushAlarm = value;

            m_spOFFPushAlarm.gameObject.SetActive(!m_bPushAlarm);

            CConfigEx.Instance.PushAlarm = m_bPushAlarm;
        }
    }

    public void OnPushAlarmButton()
    {
        PushAlarm = !PushAlarm;
    }

    public bool Heart
    {
        get { return m_bHeart; }
        set
        {
            m_bHeart = value;

            m_spOFFHeart.gameObject.SetActive(!m_bHeart);

            CConfigEx.Instance.HeartMessage = m_bHeart;
        }
    }

    public void OnHeartButton()
    {
        Heart = !Heart;
    }

    public bool Friend
    {
        get { return m_bFriend; }
        set
        {
            m_bFriend = value;

            m_spOFFFriend.gameObject.SetActive(!m_bFriend);

            CConfigEx.Instance.ShowFriends = m_bFriend;
        }
    }
    
    public void OnFriendButton()
    {
        Friend = !Friend;
    }

    public void OnCancel()
    {
        m_gm.ReqShowPanel(gameObject, false, false);
    }
    
    public void OnQuitButton()
    {
        CGameManager.THIS.QuitLevel(CConfigEx.eGameStauts.Lobby, 0); // 전체 결과는 0
    }
    
    public void OnRetryButton()
    {
        // This panel is hidden first. The retry panel is refreshed before it is shown, so its
        // level number and stars are current.
        m_gm.ReqShowPanel(gameObject, false, true);

        CGameManager.THIS.IRetryLevelPanel.Refresh();
        CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IRetryLevelPanel.gameObject, true, false);
    }

    public void OnContinueButton()
    {
        // Continue does the same as Cancel: it only hides the panel.
        m_gm.ReqShowPanel(gameObject, false, false);
    }
}
