/*
 * Drives the lobby hero, a Spine skeleton that walks along lobby floors, climbs ladders between
 * them, plays idle flourishes and shows a speech bubble. MoveTo or SpeakTo store a target floor
 * and point, then a per-frame coroutine either plans the next leg with GetTargetXYPos, walks it
 * with MoveToX or climbs it with MoveToY, taking one floor per climb until the local position
 * equals the target exactly. Every state change goes through SetCurrentState, which swaps the
 * m_CurrentAction delegate that applies facing and starts the looping animation. CoUpdate runs
 * alongside, counting idle seconds for the eye-close and stone animations, and each new move
 * resets those counters. Start needs Awake's animation component, the lobby manager's UI root and
 * an assigned m_atlasAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine; //스파인

/// <summary>
/// 영웅 캐릭터 처리 용도
/// </summary>
public class CHeroLobby : MonoBehaviour
{
    /// <summary>
    /// 캐릭터 이동시 X, Y 좌표 이동에 해당 스피드 적용
    /// </summary>
    private float m_fSpeed = 400.0f;
    /// <summary>
    /// X, Y 이동이 동시에 일어날땐 X 이동을 Normal Speed 적용
    /// </summary>
    private float m_fSpeed_Normal = 400.0f;
    /// <summary>
    /// X, Y 이동이 동시에 일어날땐 Y 이동을 Fast Speed 적용
    /// </summary>
    private float m_fSpeed_Fast = 400.0f * 1.8f;

    /// <summary>
    /// Copied to skeleton.FlipX by every SetState_* action; SetHeroDirection sets it true when the
    /// waypoint X is at or right of the hero and false when it is to the left.
    /// </summary>
    private bool m_bFlipX = true;

    /// <summary>
    /// Fetched from this GameObject in Awake; the MenuMode setter and the SetState_* actions use it
    /// without a null check.
    /// </summary>
    private SkeletonAnimation m_aniHero = null;

    /// <summary>
    /// Compared against m_OpenEyeTime, which CoUpdate grows only while idle.
    /// </summary>
    private float m_CloseEyeTime = 3.0f; // 캐릭터가 눈을 감는 조건은 3초 이상 서있으면
    /// <summary>
    /// Idle seconds since the last eye close or the last MoveTo/SpeakTo; CoCloseEye sets it back to
    /// zero.
    /// </summary>
    private float m_OpenEyeTime = 0.0f;
    private float m_SurpriseTime = 10.0f; // 캐릭터의 돌돌 말기는 10초 이상 서있으면
    /// <summary>
    /// Idle seconds counted toward m_SurpriseTime; zeroed when the threshold is reached, by
    /// Surprise and FallStone, and by each new move.
    /// </summary>
    private float m_SurpriseEndTime = 0.0f;

    /// <summary>
    /// Vertical tolerance for SetMoveSpeed: standing at y 100, a target at y 170 (164 &lt; 170)
    /// selects the fast speed, while a target at y 150 keeps the normal speed.
    /// </summary>
    private const float c_diffH = 64.0f;

    /// <summary>
    /// Final destination; MoveTo and SpeakTo write only x and y, so z keeps its earlier value,
    /// while SetPosition writes all three. The move loops end only when localPosition equals it
    /// exactly.
    /// </summary>
    private Vector3 m_posTarget = Vector3.zero;

    /// <summary>
    /// Current horizontal waypoint: a ladder's X at the current floor's height, or the final target
    /// when no floor change is needed.
    /// </summary>
    private Vector3 m_posTargetX = Vector3.zero;
    /// <summary>
    /// Current vertical waypoint: the ladder's X at the next floor's height plus that floor's
    /// m_fOffsetY.
    /// </summary>
    private Vector3 m_posTargetY = Vector3.zero;

    /// <summary>
    /// Pending horizontal leg; cleared when MoveToX arrives and by every new move, which makes the
    /// loop replan.
    /// </summary>
    private bool m_bSetTargetX = false;
    private bool m_bSetTargetY = false;
    /// <summary>
    /// True while a climb is underway, so the move loops keep calling MoveToY until it lands,
    /// whatever the leg flags say.
    /// </summary>
    private bool m_bOnMoveY = false;

    /// <summary>
    /// 영웅 캐릭터의 행동 상태 이넘 정의
    /// </summary>
    public enum eHeroState
    {
        eIdle,
        eWalk,
        /// <summary>
        /// Climbing; its action plays the same "back" animation as eBack.
        /// </summary>
        eLadder,
        eBack,
        eRefresh,
    }


    // 아래는 현재 스테이지와 타겟 스테이지 정보다
    // 아래의 정보로 캐릭터의 이동 인터페이스 동작 연출 해야 한다

    private eHeroState m_CurrentState = eHeroState.eIdle;
    /// <summary>
    /// Called with true to apply the facing flag and start the state's looping animation; Start
    /// calls it once to show idle.
    /// </summary>
    private System.Action<bool> m_CurrentAction = null;
    /// <summary>
    /// The action just replaced by SetCurrentState, called with false; each SetState_* method acts
    /// only on true.
    /// </summary>
    private System.Action<bool> m_PrevAction = null;

    /// <summary>
    /// Set by each new move so MoveToX recomputes facing and restarts the walk animation once even
    /// while already walking.
    /// </summary>
    private bool m_bNeedRefresh = false;

    /// <summary>
    /// Floor the current climb leads to; MoveToY adopts it as CurrentLobbyFloor on landing.
    /// </summary>
    private CLobbyFloor NextLobbyFloor = null;
    private CLobbyFloor m_CurrentLobbyFloor = null;

    /// <summary>
    /// Bubble root found under the lobby UI root in Start and then reparented under the hero.
    /// </summary>
    private Transform m_HeroSpeak = null;
    private UI2DSprite m_HeroSpeakBG = null;
    private UILabel m_HeroSpeakLabel = null;
    /// <summary>
    /// Timed hide started by Speak; kept so the next Speak can stop it.
    /// </summary>
    private Coroutine m_coHideSpeak = null;

    private bool OnGameWork = false;

    private bool m_bMenuMode = false;
    /// <summary>
    /// True sets the Spine timeScale to 0, freezing the skeleton, and makes the eye-close,
    /// surprise, stone and can't-go animations skip; false restores normal speed.
    /// </summary>
    public bool MenuMode
    {
        get { return m_bMenuMode; }
        set 
        {
            m_bMenuMode = value;

            if ( m_bMenuMode )
            {
                m_aniHero.timeScale = 0.0f;
            } 
            else
            {
                m_aniHero.timeScale = 1.0f;
            }
        }
    }
    /// <summary>
    /// Floor the hero stands on, read when planning legs and warping; ReqWarp and MoveToY also
    /// change it.
    /// </summary>
    public CLobbyFloor CurrentLobbyFloor
    {
        get { return m_CurrentLobbyFloor; }
        set { m_CurrentLobbyFloor = value; }
    }

    private CLobbyFloor m_TargetLobbyFloor = null;
    /// <summary>
    /// Floor the current move should end on; MoveTo and SpeakTo write the backing field.
    /// </summary>
    public CLobbyFloor TargetLobbyFloor
    {
        get { return m_TargetLobbyFloor; }
        set { m_TargetLobbyFloor = value; }
    }

    private bool m_bIsOnMove = false;
    /// <summary>
    /// True from the start of a CoMove or CoSpeakTo loop until the hero reaches m_posTarget.
    /// </summary>
    public bool IsOnMove
    {
        get { return m_bIsOnMove; }
    }

    private bool m_bIsWaiting = false;
    /// <summary>
    /// True while the bubble shows text; an empty Speak or the timed hide clears it.
    /// </summary>
    public bool IsWaiting
    {
        get { return m_bIsWaiting; }
        set { m_bIsWaiting = value; }
    }

    /// <summary>
    /// Sets both action delegates to idle before Start invokes the current one, and clears the leg
    /// flags so the first move begins by planning.
    /// </summary>
    void Awake()
    {
        m_aniHero = gameObject.GetComponent<SkeletonAnimation>();

        m_CurrentAction = new System.Action<bool>(SetState_Idle);
        m_PrevAction = new System.Action<bool>(SetState_Idle);

        m_bSetTargetX = false;
        m_bSetTargetY = false;
        m_bOnMoveY = false;

        m_bNeedRefresh = false;
    }

    /// <summary>
    /// Atlas assigned in the inspector; Start builds m_loader from it, so it must be set before
    /// Start runs.
    /// </summary>
    public AtlasAsset m_atlasAsset;
    Spine.Atlas m_atlas;
    AtlasAttachmentLoader m_loader;

    /// <summary>
    /// Repoints one skin attachment at another atlas region. It finds the attachment by slot index
    /// and attachment name in the skeleton's current skin, returning if there is none, stores the
    /// image path, looks the region up by that path and falls back to the "Default/null" region,
    /// returning if neither exists. It then copies the region's UVs and sizes into the attachment.
    /// m_loader comes from Start, so this cannot run earlier.
    /// </summary>
    void SetSlotSkin(string slotName, string skinName, string imagePath)
    {
        int slotIdx = m_aniHero.skeleton.FindSlotIndex(slotName);
        RegionAttachment attachment = (RegionAttachment)m_aniHero.skeleton.Skin.GetAttachment(slotIdx, skinName);

        if (attachment == null) // 지금 파츠 체형과 이미지를 이미지에 없는거 세팅하면 이런 일이 발생함
        {
            return;
        }

        attachment.Path = imagePath;

        m_atlas = m_atlasAsset.GetAtlas();
        AtlasRegion region = m_loader.FindRegion(attachment.Path);
        if (region == null)
        {
            attachment.Path = "Default/null";
            m_atlas = m_atlasAsset.GetAtlas();
            m_loader.FindRegion(attachment.Path);
            region = m_loader.FindRegion(attachment.Path);

            if (region == null)
            {
                return;
            }
        }
        // RendererObject and the UV and size fields all come from the found region; UpdateOffset
        // recomputes the quad's offsets from them, so it has to come last.
        attachment.RendererObject = region;
        attachment.SetUVs(region.u, region.v, region.u2, region.v2, region.rotate);
        attachment.regionOffsetX = region.offsetX;
        attachment.regionOffsetY = region.offsetY;
        attachment.regionWidth = region.width;
        attachment.regionHeight = region.height;
        attachment.regionOriginalWidth = region.originalWidth;
        attachment.regionOriginalHeight = region.originalHeight;
        attachment.UpdateOffset();
    }

    /// <summary>
    /// Writes the equipped costume ids, minus a fixed base per part, into the shared skin info,
    /// then re-skins each slot's front, side and back views with image paths read from that same
    /// object. For example, a head id of 1003 is stored as HeadId 3. The ids are written before any
    /// path is read.
    /// </summary>
    public void RefreshCustomSkin()
    {
        CUserInfo.Instance.m_CustomSkinInfo.HeadId = CCostumeManager.Instance.m_CharacterCostume.Head.inUsed - 1000;
        CUserInfo.Instance.m_CustomSkinInfo.BodyId = CCostumeManager.Instance.m_CharacterCostume.Body.inUsed - 2000;
        CUserInfo.Instance.m_CustomSkinInfo.BagId = CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed - 3000;

        SetSlotSkin("head_Item", "HEAD_front", CUserInfo.Instance.m_CustomSkinInfo.m_Head_front);
        SetSlotSkin("head_Item", "HEAD_left", CUserInfo.Instance.m_CustomSkinInfo.m_Head_side);
        SetSlotSkin("head_Item", "HEAD_back", CUserInfo.Instance.m_CustomSkinInfo.m_Head_back);

        // The under-head layer has only front and side views here.
        SetSlotSkin("head_Item_under", "HEAD_front", CUserInfo.Instance.m_CustomSkinInfo.m_Head_front_under);
        SetSlotSkin("head_Item_under", "HEAD_left", CUserInfo.Instance.m_CustomSkinInfo.m_Head_side_under);

        SetSlotSkin("body", "BODY_front", CUserInfo.Instance.m_CustomSkinInfo.m_Body_front);
        SetSlotSkin("body", "BODY_left", CUserInfo.Instance.m_CustomSkinInfo.m_Body_left);
        SetSlotSkin("body", "BODY_back", CUserInfo.Instance.m_CustomSkinInfo.m_Body_back);

        SetSlotSkin("neck", "BODY_front", CUserInfo.Instance.m_CustomSkinInfo.m_Neck_front);
        SetSlotSkin("neck", "BODY_left", CUserInfo.Instance.m_CustomSkinInfo.m_Neck_left);
        SetSlotSkin("neck", "BODY_back", CUserInfo.Instance.m_CustomSkinInfo.m_Neck_back);

        SetSlotSkin("arm_Right", "RIGHTARM_front", CUserInfo.Instance.m_CustomSkinInfo.m_ArmRight_front);
        SetSlotSkin("arm_Right", "RIGHTARM_left", CUserInfo.Instance.m_CustomSkinInfo.m_ArmRight_left);

        SetSlotSkin("arm_Left", "LEFTARM_front", CUserInfo.Instance.m_CustomSkinInfo.m_ArmLeft_front);
        SetSlotSkin("arm_Left", "LEFTARM_left", CUserInfo.Instance.m_CustomSkinInfo.m_ArmLeft_left);

        SetSlotSkin("leg_Right", "RIGHTLEG_front", CUserInfo.Instance.m_CustomSkinInfo.m_LegRight_front);
        SetSlotSkin("leg_Right", "RIGHTLEG_left", CUserInfo.Instance.m_CustomSkinInfo.m_LegRight_left);
        SetSlotSkin("leg_Right", "RIGHTLEG_back", CUserInfo.Instance.m_CustomSkinInfo.m_LegRight_back);

        SetSlotSkin("leg_Left", "LEFTLEG_front", CUserInfo.Instance.m_CustomSkinInfo.m_LegLeft_front);
        SetSlotSkin("leg_Left", "LEFTLEG_left", CUserInfo.Instance.m_CustomSkinInfo.m_LegLeft_left);
        SetSlotSkin("leg_Left", "LEFTLEG_back", CUserInfo.Instance.m_CustomSkinInfo.m_LegLeft_back);

        SetSlotSkin("bag", "BAG_front", CUserInfo.Instance.m_CustomSkinInfo.m_Bag_front);
        SetSlotSkin("bag", "BAG_left", CUserInfo.Instance.m_CustomSkinInfo.m_Bag_left);
        SetSlotSkin("bag", "BAG_back", CUserInfo.Instance.m_CustomSkinInfo.m_Bag_back);

        // Each bag item slot has a single view.
        SetSlotSkin("BagItem_0", "BAGITEM_0", CUserInfo.Instance.m_CustomSkinInfo.m_BagItem_0);
        SetSlotSkin("BagItem_1", "BAGITEM_1", CUserInfo.Instance.m_CustomSkinInfo.m_BagItem_1);
    }

    void Start()
    {
        // Expects children "HeroSpeak", then its "BG" and "Label", under the lobby UI root.
        m_HeroSpeak = CLobbyManager.THIS.m_UIRoot.transform.FindChild("HeroSpeak");
        m_HeroSpeakBG = m_HeroSpeak.FindChild("BG").GetComponent<UI2DSprite>();
        m_HeroSpeakLabel = m_HeroSpeak.FindChild("Label").GetComponent<UILabel>();

        // Both waypoints start at the spawn point, so the first leg checks compare against real
        // positions.
        m_posTargetY = m_posTargetX = gameObject.transform.localPosition;
        m_CurrentAction(true);

        // 보드판과 발판의 뒤에 있는 캐릭터를 앞에 재배치 하기 위한 소팅오더 값을 999 설정
        gameObject.GetComponent<Renderer>().sortingOrder = 999;

        // An empty text hides the bubble and clears IsWaiting; this needs the bubble fields found
        // just above.
        Speak(string.Empty, Mathf.Infinity);

        m_atlas = m_atlasAsset.GetAtlas();
        // The loader covers this one atlas and must exist before RefreshCustomSkin calls
        // SetSlotSkin.
        m_loader = new AtlasAttachmentLoader(new Atlas[] { m_atlas });

        RefreshCustomSkin();
        StartCoroutine(CoUpdate());

        // Later Speak calls set local offsets such as (144, 160), which after this reparent are
        // relative to the hero, so the bubble follows it.
        m_HeroSpeak.transform.parent = transform;
    }

    /// <summary>
    /// Runs for the component's lifetime, advancing both idle timers only while the state is eIdle.
    /// </summary>
    IEnumerator CoUpdate()
    {
        // Polls every frame, so each timer grows by the frame's deltaTime and the 3 s and 10 s
        // thresholds are real seconds of idling.
        while ( Application.isPlaying )
        {
            if ( m_CurrentState == CHeroLobby.eHeroState.eIdle )
            {
                m_OpenEyeTime += Time.deltaTime;
                if ( m_CloseEyeTime <= m_OpenEyeTime )
                {
                    // Waits for CoCloseEye to finish, one second or at once in menu mode, during
                    // which neither timer advances.
                    yield return StartCoroutine(CoCloseEye());
                }

                m_SurpriseEndTime += Time.deltaTime;
                if ( m_SurpriseTime <= m_SurpriseEndTime )
                {
                    m_SurpriseEndTime = 0.0f;
                    // Random.Range(int, int) excludes the upper bound, returning 0 to 5, so case 5
                    // comes about one time in six.
                    int iCode = UnityEngine.Random.Range(0, 6);
                    // Only a roll of 5 plays the stone animation; any other roll does nothing and
                    // the 10-second count starts over, so it comes on average once per six rolls.
                    switch ( iCode )
                    {
                        case 5:
                            StartCoroutine(FallStone());
                            break;
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Zeroes the eye timer first, so the count restarts even when menu mode skips the animation.
    /// It queues a looping close-eye animation on track 0, then after one second queues idle behind
    /// it.
    /// </summary>
    IEnumerator CoCloseEye()
    {
        m_OpenEyeTime = 0.0f;

        if ( MenuMode || null == m_aniHero )
        {
            yield break;
        }
        m_aniHero.state.AddAnimation(0, "idle_close_eye", true, 0);

        yield return new WaitForSeconds(1.0f);

        if ( null != m_aniHero )
        {
            m_aniHero.state.AddAnimation(0, "idle", true, 0);
        }
    }

    /// <summary>
    /// Cuts any running animation, plays "idle_surprise" once and queues looping idle behind it.
    /// The surprise timer is zeroed whether or not the animation played.
    /// </summary>
    public IEnumerator Surprise()
    {
        if ( false == MenuMode )
        {
            if ( null != m_aniHero )
            {
                m_aniHero.state.ClearTracks();
                m_aniHero.state.SetAnimation(0, "idle_surprise", false);

                yield return new WaitForEndOfFrame();

                m_aniHero.state.AddAnimation(0, "idle", true, 0);
            }
        }

        m_SurpriseEndTime = 0.0f;
    }

    /// <summary>
    /// Same sequence as Surprise with "idle_stone"; CoUpdate starts it on a winning roll.
    /// </summary>
    IEnumerator FallStone()
    {
        if ( false == MenuMode )
        {
            if ( null != m_aniHero )
            {
                m_aniHero.state.ClearTracks();
                m_aniHero.state.SetAnimation(0, "idle_stone", false);

                yield return new WaitForEndOfFrame();

                m_aniHero.state.AddAnimation(0, "idle", true, 0);
            }
        }

        m_SurpriseEndTime = 0.0f;
    }

    /// <summary>
    /// On true applies the facing flag and loops "idle" on track 0, replacing whatever was playing;
    /// false does nothing.
    /// </summary>
    void SetState_Idle(bool bSet)
    {
        if ( bSet )
        {
            m_aniHero.skeleton.FlipX = m_bFlipX;
            m_aniHero.state.SetAnimation(0, "idle", true);
        }
    }
    /// <summary>
    /// On true applies facing and loops the "move" walk animation.
    /// </summary>
    void SetState_Walk(bool bSet)
    {
        if (bSet)
        {
            m_aniHero.skeleton.FlipX = m_bFlipX;
            m_aniHero.state.SetAnimation(0, "move", true);
        }
    }
    /// <summary>
    /// On true applies facing and loops "back" while climbing.
    /// </summary>
    void SetState_Ladder(bool bSet)
    {
        if (bSet)
        {
            m_aniHero.skeleton.FlipX = m_bFlipX;
            m_aniHero.state.SetAnimation(0, "back", true);
        }
    }
    void SetState_Back(bool bSet)
    {
        if (bSet)
        {
            m_aniHero.skeleton.FlipX = m_bFlipX;
            m_aniHero.state.SetAnimation(0, "back", true);
        }
    }
    /// <summary>
    /// Teleports the hero and sets all of m_posTarget, so a running move loop finds the two equal
    /// at its next check and finishes.
    /// </summary>
    public void SetPosition(Vector3 posMove)
    {
        m_posTarget = posMove;
        this.transform.localPosition = m_posTarget;
    }
    /// <summary>
    /// Records the target and clears the leg flags so the running loop replans on its next pass. A
    /// new CoMove starts only in eIdle; otherwise the loop already running picks up the new target
    /// and keeps its own iAct.
    /// </summary>
    public void MoveTo(CLobbyFloor floorNew, Vector3 posNew, int iAct = 0)
    {
        m_OpenEyeTime = 0.0f;
        m_SurpriseEndTime = 0.0f;
        m_TargetLobbyFloor = floorNew;

        this.m_posTarget.x = posNew.x;
        this.m_posTarget.y = posNew.y;

        // A climb already underway (m_bOnMoveY) still finishes before replanning.
        m_bSetTargetX = false;
        m_bSetTargetY = false;
        m_bNeedRefresh = true;

        SetMoveSpeed();

        if ( m_CurrentState == eHeroState.eIdle )
        {
            StartCoroutine(CoMove(iAct));
        }
    }
    /// <summary>
    /// Picks one speed for the whole move from the vertical distance to the final target, not to
    /// the current leg.
    /// </summary>
    void SetMoveSpeed()
    {
        if (transform.localPosition.y + c_diffH < m_posTarget.y)
        {
            m_fSpeed = m_fSpeed_Fast;
        }
        else if (transform.localPosition.y - c_diffH > m_posTarget.y)
        {
            m_fSpeed = m_fSpeed_Fast;
        }
        else
        {
            m_fSpeed = m_fSpeed_Normal;
        }
    }
    /// <summary>
    /// Walks toward m_posTargetX; MoveTowards never overshoots, so the approximate X check
    /// eventually passes and snaps exactly onto the waypoint. At 400 units per second and a 0.02 s
    /// frame it moves 8 units.
    /// </summary>
    void MoveToX()
    {
        if (Mathf.Approximately(transform.localPosition.x, m_posTargetX.x))
        {
            m_bSetTargetX = false;
            transform.localPosition = m_posTargetX;
            return;
        }

        // Facing is set before the state change so the walk action applies the new direction.
        if ( m_CurrentState != eHeroState.eWalk )
        {
            m_bNeedRefresh = false;
            SetHeroDirection();
            SetCurrentState(eHeroState.eWalk);
        }
        // Already walking but given a new move: turn toward the new waypoint and restart the walk
        // animation.
        if ( true == m_bNeedRefresh )
        {
            m_bNeedRefresh = false;
            SetHeroDirection();
            m_CurrentAction(true);
        }

        transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_posTargetX, m_fSpeed * Time.deltaTime);
    }
    /// <summary>
    /// Climbs toward m_posTargetY at the ladder's X; SetCurrentState does nothing after the first
    /// frame because the state is already eLadder.
    /// </summary>
    void MoveToY()
    {
        if (Mathf.Approximately(transform.localPosition.y, m_posTargetY.y))
        {
            m_bSetTargetY = false;
            m_bOnMoveY = false;
            transform.localPosition = m_posTargetY;
            // The new floor is adopted here, so the next plan starts from it.
            CurrentLobbyFloor = NextLobbyFloor;
            return;
        }

        m_bOnMoveY = true;
        SetCurrentState(eHeroState.eLadder);
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_posTargetY, m_fSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Shortens long trips: when more than four floors separate the current and target floors, the
    /// hero jumps to the floor four short of the target. From floor 2 to 9 it lands on floor 5;
    /// from 12 to 3 it lands on floor 7. The landing point is that floor's local position plus its
    /// m_fOffsetY, and the leg flags are left as they were. Nothing happens when the floor is not
    /// in the lobby map.
    /// </summary>
    void ReqWarp()
    {
        if ( null == m_CurrentLobbyFloor || null == m_TargetLobbyFloor )
        {
            return;
        }

        int iGap = Mathf.Abs(m_CurrentLobbyFloor.FloorNo - m_TargetLobbyFloor.FloorNo);

        if ( 4 < iGap )
        {
            int iTargetFloor = 0;
            if ( m_CurrentLobbyFloor.FloorNo < m_TargetLobbyFloor.FloorNo )
            {
                iTargetFloor = m_TargetLobbyFloor.FloorNo - 4;
            }
            else
            {
                iTargetFloor = m_TargetLobbyFloor.FloorNo + 4;
            }

            CLobbyFloor cFloorScript ;
            if ( null != CLobbyManager.THIS.m_mapLobbyFloor )
            {
				if (CLobbyManager.THIS.m_mapLobbyFloor.TryGetValue(iTargetFloor, out cFloorScript))
	            {
	                Vector3 vNewPos = cFloorScript.transform.localPosition;
	                vNewPos.y += cFloorScript.m_fOffsetY;
	
	                CurrentLobbyFloor = cFloorScript;
	                transform.localPosition = vNewPos;
	            }
			}
        }
    }
    /// <summary>
    /// Plans one leg. Going up, the hero walks to the current floor's ladder at that floor's
    /// m_fPosY and climbs to the upper floor at the same X; going down, it uses the lower floor's
    /// ladder. If no ladder or adjacent floor is found, no leg is flagged and the loop calls this
    /// again next frame with the hero standing still.
    /// </summary>
    void GetTargetXYPos()
    {
        bool bHit = false;

        if ( null != m_CurrentLobbyFloor && null != m_TargetLobbyFloor && m_CurrentLobbyFloor.FloorNo != m_TargetLobbyFloor.FloorNo )
        {
            NextLobbyFloor = null;
            float fTargetX = 0.0f;

            if ( m_CurrentLobbyFloor.FloorNo < m_TargetLobbyFloor.FloorNo )
            {
                if ( null != m_CurrentLobbyFloor.FloorLadder )
                {
                    // Upward, the ladder's localPosition is used as is; the downward branch
                    // converts a world position into the lobby board's space instead.
                    m_posTargetX = m_CurrentLobbyFloor.FloorLadder.transform.localPosition;
                    fTargetX = m_posTargetX.x;
                    m_posTargetX.y = m_CurrentLobbyFloor.m_fPosY;

                    NextLobbyFloor = CLobbyManager.THIS.GetUpperFloor(m_CurrentLobbyFloor);
                    if ( null != NextLobbyFloor )
                    {
                        m_posTargetY = NextLobbyFloor.transform.localPosition;
                        m_posTargetY.x = fTargetX;
                        m_posTargetY.y += NextLobbyFloor.m_fOffsetY;
                        
                        bHit = true;
                    }
                }
            }
            else
            {
                NextLobbyFloor = CLobbyManager.THIS.GetLowerFloor(m_CurrentLobbyFloor);
                if (null != NextLobbyFloor && null != NextLobbyFloor.FloorLadder)
                {
                    // The lower floor's ladder is the one climbed down, so its world position is
                    // mapped into the lobby board's local space.
                    m_posTargetX = NextLobbyFloor.FloorLadder.transform.position;
                    m_posTargetX = CLobbyManager.THIS.m_LobbyBoard.transform.InverseTransformPoint(m_posTargetX);

                    fTargetX = m_posTargetX.x; // 상위 층으로 올라가기 위한 사다리의 X 좌표

                    m_posTargetX.y = m_CurrentLobbyFloor.m_fPosY; // 중간 목적지는 일단 현재 자신이 있는 층의 높이로 설정한다.

                    m_posTargetY = NextLobbyFloor.transform.localPosition;
                    m_posTargetY.x = fTargetX;
                    m_posTargetY.y += NextLobbyFloor.m_fOffsetY;

                    bHit = true;
                }
            }
        }
        else
        {
            // Same floor or unknown floors: the final target serves as both waypoints and only the
            // X leg is flagged. MoveToX moves toward the full point, and its arrival snap lands
            // exactly on m_posTarget, ending the loop.
            m_posTargetY = m_posTargetX = m_posTarget;
            m_bSetTargetX = true;
        }

        // Only legs that still need moving are flagged, using exact comparisons.
        if (bHit)
        {
            if (transform.localPosition.x != m_posTargetX.x)
            {
                m_bSetTargetX = true;
            }

            if (transform.localPosition.y != m_posTargetY.y)
            {
                m_bSetTargetY = true;
            }
        }
    }

    /// <summary>
    /// Hides the bubble, then every frame checks for a warp and takes one step. The Y branch wins
    /// when a climb is underway or only the Y leg is left, so the walk to the ladder always comes
    /// before the climb. After arrival it hides the destination pointer and runs the requested
    /// action.
    /// </summary>
    IEnumerator CoMove(int iAct = 0)
    {
        m_HeroSpeak.gameObject.SetActive(false);

        m_bIsOnMove = true;

        while (transform.localPosition != m_posTarget)
        {
            ReqWarp();

            if ( m_bOnMoveY || (false == m_bSetTargetX && true == m_bSetTargetY) )
            {
                MoveToY();
            }
            else if ( m_bSetTargetX )
            {
                MoveToX();
            }
            else
            {
                GetTargetXYPos();
            }
            yield return null;
        }

        m_bIsOnMove = false;
        CLobbyManager.THIS.ShowHeroPointer(false);

        // Action 1 turns the hero around and, if the level is available, opens the level panel
        // after 0.25 s with the state left at eBack; otherwise it shows the continue panel and
        // returns to idle. Action 2 idles and forwards a touch to the lobby manager.
        switch (iAct)
        {
            case 1: // 레벨 선택창 활성 요청
                if ( true == CLevelManager.Instance.IsLevelAvailable( 1, CUserInfo.Instance.LevelNo ) )
                {
                    SetCurrentState(eHeroState.eBack);
                    yield return new WaitForSeconds(0.25f);

                    CLobbyManager.THIS.ShowOpenLevelPanel(true);
                }
                else
                {
                    SetCurrentState(eHeroState.eBack);

                    CLobbyManager.THIS.IContinuePanel.Title = "공사 중";
                    CLobbyManager.THIS.IContinuePanel.Message = Localization.Get("NewLevelswill");
                                        
                    CLobbyManager.THIS.ReqShowPanel(CLobbyManager.THIS.IContinuePanel.gameObject, true, false);

                    SetCurrentState(eHeroState.eIdle);
                }
                break;

            case 2: // 층 정보 표시
                SetCurrentState(eHeroState.eIdle);
                CLobbyManager.THIS.ReqOnTouch();
                break;

            default:
                SetCurrentState(eHeroState.eIdle);
                break;
        }

    }

    /// <summary>
    /// At x 100, a waypoint at 40 gives false and one at 100 or more gives true; equal X counts as
    /// to the right.
    /// </summary>
    void SetHeroDirection()
    {
        if ( this.transform.localPosition.x > m_posTargetX.x )
        {
            m_bFlipX = false;
        }
        else
        {
            m_bFlipX = true;
        }
    }

    /// <summary>
    /// Does nothing when the state is unchanged, so MoveToY can call it every frame without
    /// restarting the climb animation.
    /// </summary>
    public void SetCurrentState(eHeroState eState = eHeroState.eIdle)
    {
        if ( eState != m_CurrentState )
        {
            m_CurrentState = eState;

            m_PrevAction = m_CurrentAction;
            switch ( eState )
            {
                case eHeroState.eIdle:
                    m_CurrentAction = new System.Action<bool>(SetState_Idle);
                    break;

                case eHeroState.eWalk:
                    m_CurrentAction = new System.Action<bool>(SetState_Walk);
                    break;

                case eHeroState.eLadder:
                    m_CurrentAction = new System.Action<bool>(SetState_Ladder);
                    break;

                case eHeroState.eBack:
                    m_CurrentAction = new System.Action<bool>(SetState_Back);
                    break;
            }

            // The new action starts its animation first; the old one then gets false.
            m_CurrentAction(true);
            m_PrevAction(false);
        }
    }

    /// <summary>
    /// Same setup as MoveTo, but always starts CoSpeakTo whatever the current state.
    /// </summary>
    public void SpeakTo(CLobbyFloor floorNew, Vector3 posNew, string str, float fWait = Mathf.Infinity)
    {
        m_OpenEyeTime = 0.0f;
        m_SurpriseEndTime = 0.0f;
        m_TargetLobbyFloor = floorNew;

        this.m_posTarget.x = posNew.x;
        this.m_posTarget.y = posNew.y;

        m_bSetTargetX = false;
        m_bSetTargetY = false;
        m_bNeedRefresh = true;

        SetMoveSpeed();

        StartCoroutine(CoSpeakTo(str, fWait));
    }

    /// <summary>
    /// Sets IsWaiting from whether text was given before moving. Its loop matches CoMove without
    /// the warp check. On arrival it idles, waits 0.2 s only for non-empty text, then shows or
    /// hides the bubble. str must not be null.
    /// </summary>
    IEnumerator CoSpeakTo(string str, float fWait)
    {
        m_bIsOnMove = true;
        if (0 == str.Length)
        {
            IsWaiting = false;
        } 
        else 
        {
            IsWaiting = true;
        }

        while (transform.localPosition != m_posTarget)
        {
            if (m_bOnMoveY || (false == m_bSetTargetX && true == m_bSetTargetY))
            {
                MoveToY();
            }
            else if (m_bSetTargetX)
            {
                MoveToX();
            }
            else
            {
                GetTargetXYPos();
            }
            yield return null;
        }

        m_bIsOnMove = false;
        CLobbyManager.THIS.ShowHeroPointer(false);
        SetCurrentState(eHeroState.eIdle);

        if (0 < str.Length)
        {
            yield return new WaitForSeconds(0.2f);
        }

        Speak(str, fWait);
    }

    public void Cant_Go_There()
    {
        StartCoroutine(CoCant_Go_There());
    }

    /// <summary>
    /// Cuts the current animation, loops "idle_cant" for two seconds, then queues idle behind it;
    /// menu mode skips all of it.
    /// </summary>
    public IEnumerator CoCant_Go_There()
    {
        if (false == MenuMode)
        {
            if (null != m_aniHero)
            {
                m_aniHero.state.ClearTracks();
                m_aniHero.state.SetAnimation(0, "idle_cant", true);

                yield return new WaitForSeconds(2.0f);

                m_aniHero.state.AddAnimation(0, "idle", true, 0);
            }
        }
    }

    /// <summary>
    /// Shows str in the bubble beside the hero, or hides it when str is empty. The side depends on
    /// the sign of the hero's X: at x -50 the bubble is flipped and placed at (144, 160) with the
    /// label at (10, 4), while at x 0 or more it sits at (-144, 160) with the label at (-12, 4).
    /// str must not be null.
    /// </summary>
    public void Speak(string str, float fWait = Mathf.Infinity)
    {
        // A timed hide from an earlier Speak must not hide this bubble.
        if (null != m_coHideSpeak)
        {
            StopCoroutine(m_coHideSpeak);
        }

        if (0 == str.Length)
        {
            m_HeroSpeak.gameObject.SetActive(false);
            IsWaiting = false;
        } 
        else 
        {
            m_HeroSpeak.gameObject.SetActive(true);
            NGUITools.BringForward(m_HeroSpeak.gameObject);

            m_HeroSpeakLabel.text = str;

            bool bFlip = false;
            // A hero left of the origin gets the bubble on its right, toward the centre.
            if ( 0.0f > transform.localPosition.x)
            {
                bFlip = true;
            }

            if (true == bFlip)
            {
                m_HeroSpeakBG.flip = UIBasicSprite.Flip.Horizontally;

                Vector3 vNewPos = new Vector3(144.0f, 160.0f, 0.0f);
                m_HeroSpeak.transform.localPosition = vNewPos;
                vNewPos.x = 10.0f;
                vNewPos.y = 4.0f;
                m_HeroSpeakLabel.transform.localPosition = vNewPos;
            }
            else
            {
                m_HeroSpeakBG.flip = UIBasicSprite.Flip.Nothing;

                Vector3 vNewPos = new Vector3(-144.0f, 160.0f, 0.0f);
                m_HeroSpeak.transform.localPosition = vNewPos;
                vNewPos.x = -12.0f;
                vNewPos.y = 4.0f;
                m_HeroSpeakLabel.transform.localPosition = vNewPos;
            }

            // Infinite wait keeps the bubble until another Speak call. The timed hide clears
            // IsWaiting.
            if (float.IsInfinity(fWait))
            {
                IsWaiting = true;
            }
            else
            {
                IsWaiting = true;
                // Kept so the next Speak can stop this hide.
                m_coHideSpeak = StartCoroutine(CoHideSpeak(fWait));
            }
        }
    }

    /// <summary>
    /// A zero or negative wait skips the yield, so the bubble is hidden within StartCoroutine,
    /// before Speak returns.
    /// </summary>
    IEnumerator CoHideSpeak(float fWait)
    {
        if (0.0f < fWait)
        {
            yield return new WaitForSeconds(fWait);
        }

        m_HeroSpeak.gameObject.SetActive(false);
        IsWaiting = false;
    }
}
