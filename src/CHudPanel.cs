/*
 * Drives the in-game heads-up display: Awake looks up every child widget by a fixed path, then
 * other code pushes values through properties whose setters write labels, toggle objects and start
 * LeanTween or coroutine animations. The score setter feeds a fill gauge and three star markers
 * whose thresholds come from ScorePoint_1 to ScorePoint_3, and nothing in this class turns a lit
 * star off again. The mission display branches on the type chosen by SetMissionIcon, so that call
 * has to come before MissionTargetCount or MissionCount are set. The add-move and pause handlers
 * run their flows through the shared game manager.
 */
using UnityEngine;
using System.Collections;

public class CHudPanel : MonoBehaviour {

	private UILabel m_lbMoves;
	private UILabel m_lbScorePoint;
	private UILabel m_lbGoldPoint;
	private UI2DSprite m_spScorePointGauge;
	/// <summary>
	/// Bar width in local units; markers sit at their position minus 110, so the bar spans -110 to
	/// 110 and the third marker is pinned at 110.
	/// </summary>
	private int m_iScorePointTargetPos3 = 220;
	private UI2DSprite m_spScorePointTarget1;
	private UI2DSprite m_spScorePointTarget2;
	private UI2DSprite m_spScorePointTarget3;

	private UI2DSprite m_spSetMissionIcon;

	private UILabel m_lbScoreMission;

	private UILabel m_lbPercentMission;

	private UILabel m_lbTreasureMission_Count;
	private UILabel m_lbTreasureMission_Target;

	private UILabel m_lbSetMission_Count;
	private UILabel m_lbSetMission_Target;

	private GameObject m_objItem;
	private UILabel m_lbItemCount1;		
	private UILabel m_lbDepth;

	private UI2DSprite m_spGoldMissionCheck;
	/// <summary>
	/// Effect prefab spawned from the "Effect" pool at each star marker as it lights.
	/// </summary>
	public GameObject m_fxScorePointTarget;

	private int m_iScorePointTargetPos1;
	private int m_iScorePointTargetPos2;

	private Transform m_AddMoveButton;
	private Transform m_LeftMoveAlarm;

    private GameObject m_ScoreMission;
    private GameObject m_PercentMission;
    private GameObject m_TreasureMission;
    private GameObject m_SetMission;
	/// <summary>
	/// 이동 가능 횟수
	/// </summary>
	private int m_iMoves;

	/// <summary>
	/// At five moves or fewer, while the level is unfinished, the add-move button and alarm appear
	/// and the label changes after a 0.3 s delay with a bounce. Otherwise both hide and the label
	/// updates at once. Each low-move set starts its own coroutine, so several quick sets land in
	/// call order.
	/// </summary>
	public int Moves {
		get { return m_iMoves;}
		set { 
			m_iMoves = value;
            if (!CGameManager.THIS.LevelCompleted && m_iMoves <= 5)
            {
                if (!m_AddMoveButton.gameObject.activeSelf) {
                    m_AddMoveButton.gameObject.SetActive(true);
				}
				if (!m_LeftMoveAlarm.gameObject.activeSelf) {
					m_LeftMoveAlarm.gameObject.SetActive(true);
				}

				StartCoroutine(CoTweenMoveLabel(m_lbMoves.gameObject, m_iMoves.ToString()));
            }
            else
            {
				if (m_AddMoveButton.gameObject.activeSelf) {
					m_AddMoveButton.gameObject.SetActive(false);
				}
				if (m_LeftMoveAlarm.gameObject.activeSelf) {
					m_LeftMoveAlarm.gameObject.SetActive(false);
				}
                m_lbMoves.text = m_iMoves.ToString();
            }
		}
	}

	private int m_iScorePoint;
	public int ScorePoint {
		get { return m_iScorePoint;}
		set { 
			// The label shows the raw value, but UpdateScorePoint acts only on positive scores, so
			// setting 0 leaves the gauge and stars as they were.
			m_iScorePoint = value; 			
			m_lbScorePoint.text = m_iScorePoint.ToString();
			UpdateScorePoint();

		}
	}
	private int m_iGoldPoint;
	public int GoldPoint {
		get { return m_iGoldPoint;}
		set { 
			m_iGoldPoint = value; 
			// A space between thousands: 12345 shows as "12 345", and 0 still shows as "0".
			m_lbGoldPoint.text = m_iGoldPoint.ToString("#,##0", new System.Globalization.NumberFormatInfo { NumberGroupSeparator = " " });
		}
	}


	/// <summary>
	/// Places markers 1 and 2 at their threshold's share of the 220-unit bar. With the defaults 40,
	/// 130 and 230: 40/230*220 = 38.26, truncated to 38, gives x = -72; 130/230*220 = 124.3,
	/// truncated to 124, gives x = 14. Call it again after changing the thresholds.
	/// </summary>
	public void UpdateScorePointTargetPosition() {
		m_iScorePointTargetPos1 = (int)((float)ScorePoint_1/(float)ScorePoint_3 * m_iScorePointTargetPos3);
		m_iScorePointTargetPos2 = (int)((float)ScorePoint_2/(float)ScorePoint_3 * m_iScorePointTargetPos3);

		Vector3 vecLocal = m_spScorePointTarget1.transform.localPosition;
		vecLocal.x = m_iScorePointTargetPos1 - 110;
		m_spScorePointTarget1.transform.localPosition = vecLocal;

		vecLocal = m_spScorePointTarget2.transform.localPosition;
		vecLocal.x = m_iScorePointTargetPos2 - 110;
		m_spScorePointTarget2.transform.localPosition = vecLocal;

		vecLocal = m_spScorePointTarget3.transform.localPosition;
		vecLocal.x = 110;
		m_spScorePointTarget3.transform.localPosition = vecLocal;
	}

	/// <summary>
	/// Returns the highest star lit so far; with ascending thresholds a higher flag implies the
	/// lower ones are set too.
	/// </summary>
	public int GetScoreTargetCount () {
		if (m_bScoreTarget3) {
			return 3; 
		} else if (m_bScoreTarget2) {
			return 2;
		} else if (m_bScoreTarget1) {
			return 1;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Star thresholds; ScorePoint_3 also sets the score at which the gauge is full. A star lights
	/// only when the score is strictly above its threshold, so 40 does not light star 1 and 41
	/// does.
	/// </summary>
	public int ScorePoint_1 = 40;		
	public int ScorePoint_2 = 130;		
	public int ScorePoint_3 = 230;

	/// <summary>
	/// Gauge fill last reached and fill being aimed at, both in 0..1.
	/// </summary>
	private float m_fScorePointGaugeValuePrev;
	private float m_fScorePointGaugeValue;

	private bool m_bScoreTarget1;
	private bool m_bScoreTarget2;
	private bool m_bScoreTarget3;
	/// <summary>
	/// True while CoUpdateScorePoint is stepping the gauge, so UpdateScorePoint does not start a
	/// second run.
	/// </summary>
	private bool m_bUpdateScorePoint;

	public void UpdateScorePoint() {
		if (0 < ScorePoint) {
			// Fill is score over ScorePoint_3, capped at 1: with the default 230, a score of 115
			// gives 0.5 and 300 gives 1.
			m_fScorePointGaugeValue = (float)m_iScorePoint / (float)ScorePoint_3;
			m_fScorePointGaugeValue = m_fScorePointGaugeValue < 1f ? m_fScorePointGaugeValue : 1f;
			// Each check is guarded by its flag, so a star's sprite, effect and sound happen once.
			// A single jump past two thresholds fires both in the same call.
			if (ScorePoint > ScorePoint_1 && !m_bScoreTarget1) {
				m_bScoreTarget1 = true;
				m_spScorePointTarget1.sprite2D = CGameManager.THIS.spScore_Star_On;
                StartCoroutine(CoShowScoreTarget(m_spScorePointTarget1.transform.position, 1));
            }

			if (ScorePoint > ScorePoint_2 && !m_bScoreTarget2) {
				m_bScoreTarget2 = true;
				m_spScorePointTarget2.sprite2D = CGameManager.THIS.spScore_Star_On;
				StartCoroutine(CoShowScoreTarget(m_spScorePointTarget2.transform.position, 2));
			}

			if (ScorePoint > ScorePoint_3 && !m_bScoreTarget3) {
				m_bScoreTarget3 = true;
				m_spScorePointTarget3.sprite2D = CGameManager.THIS.spScore_Star_On;
				StartCoroutine(CoShowScoreTarget(m_spScorePointTarget3.transform.position, 3));
			}

			// A score change starts the gauge coroutine unless it is still running; a running one
			// reads the new value and goes on up to it.
			if (!m_bUpdateScorePoint) StartCoroutine(CoUpdateScorePoint());
            // Score missions also punch the mission label on every positive score change.
            if(m_iMissionType == 1)
            {
                Vector3 MissionAni = new Vector3(0.25f, 0.25f, 0.0f);
                LeanTween.scale(m_lbScoreMission.gameObject, MissionAni, 0.5f).setEase(LeanTweenType.punch);
            }
		}
	}

    /// <summary>
    /// The effect spawn and star sound both run on the first frame, when StartCoroutine is called;
    /// the trailing yield only ends the coroutine.
    /// </summary>
    private IEnumerator CoShowScoreTarget(Vector3 posTarget, int iScoreCount) {
		PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxScorePointTarget, posTarget, Quaternion.identity);
        CBoardManager.THIS.PlaySound_StageStar(iScoreCount);
        yield return null;
    }

    private IEnumerator CoUpdateScorePoint() { 
		// Nearly equal values write the fill once. Otherwise the fill climbs 0.01 per frame from
		// the last reached value, so 0 to 0.5 takes about 50 frames and may overshoot by under
		// 0.01 before the final write snaps it exact. A lower target skips the loop and drops the
		// fill at once.
		if (Mathf.Approximately (m_fScorePointGaugeValuePrev, m_fScorePointGaugeValue)) {
			m_fScorePointGaugeValuePrev = m_fScorePointGaugeValue;
			m_spScorePointGauge.fillAmount = m_fScorePointGaugeValue;
		} else {
			float fValue = m_fScorePointGaugeValuePrev;
			m_bUpdateScorePoint = true;
			while (fValue < m_fScorePointGaugeValue) {
				fValue += 0.01f;
				m_spScorePointGauge.fillAmount = fValue;
				yield return null;
			}
			m_fScorePointGaugeValuePrev = m_fScorePointGaugeValue;
			m_spScorePointGauge.fillAmount = m_fScorePointGaugeValue;
			m_bUpdateScorePoint = false;
		}
	}





	/// <summary>
	/// Mission
	/// </summary>
	private int m_iMissionTargetCount;

	/// <summary>
	/// Writes the target only for score, treasure and set missions; percent missions (type 2) and a
	/// type not yet set show nothing.
	/// </summary>
	public int MissionTargetCount {
		get { return m_iMissionTargetCount;}
		set { 
			m_iMissionTargetCount = value;

            if (m_iMissionType == 1)
            {
                m_lbScoreMission.text = m_iMissionTargetCount.ToString();
            }
            else if (m_iMissionType == 3)
			{
				m_lbTreasureMission_Target.text = "/" + m_iMissionTargetCount.ToString();
			}			
			else if (m_iMissionType == 4)
			{
				m_lbSetMission_Target.text = "/" + m_iMissionTargetCount.ToString();
			}
		}
	}

	private int m_iMissionCount;

	private int m_iMissionType;

	public int MissionCount {
		get { return m_iMissionCount;}
		set {

			// For types 2 to 4, a repeated positive value returns early so the punch does not
			// replay, while zero always rewrites and punches. Score missions (type 1) ignore this
			// property and keep no count.
			if (m_iMissionType == 2) {
				if (0 < value && m_iMissionCount == value) {
					return;
				}
				m_iMissionCount = value;
				// Appends a percent sign wrapped in NGUI colour markup.
				m_lbPercentMission.text = m_iMissionCount.ToString() + "[A5E735]%[-]";
				Vector3 MissionAni_2 = new Vector3(0.25f, 0.25f, 0.0f);
				LeanTween.scale(m_lbPercentMission.gameObject, MissionAni_2, 0.5f).setEase(LeanTweenType.punch);
			} else if (m_iMissionType == 3) {
				if (0 < value && m_iMissionCount == value) {
					return;
				}
				m_iMissionCount = value;
				m_lbTreasureMission_Count.text = m_iMissionCount.ToString();
				Vector3 MissionAni_3 = new Vector3(0.25f, 0.25f, 0.0f);
				LeanTween.scale(m_lbTreasureMission_Count.gameObject, MissionAni_3, 0.5f).setEase(LeanTweenType.punch);
			} else if (m_iMissionType == 4) {
				if (0 < value && m_iMissionCount == value) {
					return;
				}
				m_iMissionCount = value;
				m_lbSetMission_Count.text = m_iMissionCount.ToString();
				Vector3 MissionAni_4 = new Vector3(0.25f, 0.25f, 0.0f);
				LeanTween.scale(m_lbSetMission_Count.gameObject, MissionAni_4, 0.5f).setEase(LeanTweenType.punch);
			}
		}
	}

	/// <summary>
	/// Sets the mission type read by MissionTargetCount, MissionCount and UpdateScorePoint, and
	/// shows only the matching mission group. An unrecognised name leaves both the type and the
	/// groups untouched.
	/// </summary>
	public void SetMissionIcon (string strIconName) {
		switch (strIconName) {
		case "score":
			m_iMissionType = 1;
            m_ScoreMission.gameObject.SetActive(true);
            m_PercentMission.gameObject.SetActive(false);
            m_TreasureMission.gameObject.SetActive(false);
            m_SetMission.gameObject.SetActive(false);
			break;
		case "percent":
			m_iMissionType = 2;
            m_ScoreMission.gameObject.SetActive(false);
            m_PercentMission.gameObject.SetActive(true);
            m_TreasureMission.gameObject.SetActive(false);
            m_SetMission.gameObject.SetActive(false);
			break;
		case "treasure":
			m_iMissionType = 3;
            m_ScoreMission.gameObject.SetActive(false);
            m_PercentMission.gameObject.SetActive(false);
            m_TreasureMission.gameObject.SetActive(true);
            m_SetMission.gameObject.SetActive(false);
			break;
		case "set":
			m_iMissionType = 4;
            m_ScoreMission.gameObject.SetActive(false);
            m_PercentMission.gameObject.SetActive(false);
            m_TreasureMission.gameObject.SetActive(false);
            m_SetMission.gameObject.SetActive(true);
			break;
		}
	}






	/// <summary>
	/// Item
	/// </summary>
	private int m_iItemCount1;

	public int ItemCount1 {
		get { return m_iItemCount1;}
		set { 
			// The text updates now; a positive count then rewrites the same text after 0.7 s and
			// punches the label, while zero or less skips the animation.
			m_iItemCount1 = value; 		
			m_lbItemCount1.text = m_iItemCount1.ToString();

			if (m_iItemCount1 > 0)
			{
				StartCoroutine(CoTweenMissionLabel(m_lbItemCount1.gameObject, m_iItemCount1.ToString()));
			}
		}
	}

	/// <summary>
	/// 확장기 설정
	/// </summary>
	private UI2DSprite m_Bat;
	private UILabel m_lbBatCount;
	private bool m_bHasBat;



	public bool HasBat {
		get { return m_bHasBat;}
		set { 
			m_bHasBat = value; 
			// Changes the active state only when it differs from the requested one.
			if (m_bHasBat) {
				if (!m_Bat.gameObject.activeSelf) {
					m_Bat.gameObject.SetActive(true);
				}
			} else {
				if(m_Bat.gameObject.activeSelf) {
					m_Bat.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Write-only: the count is shown but not stored.
	/// </summary>
	public int BatLeftCount {
		set { 
			m_lbBatCount.text = value.ToString();
		}
	}


	/// <summary>
	/// Fog Item
	/// </summary>
	private UI2DSprite m_Fog;
	private UILabel m_lbFogCount;
	private bool m_bHasFog;

	public bool HasFog {
		get { return m_bHasFog;}
		set { 
			m_bHasFog = value; 
			// Same toggle pattern as HasBat.
			if (m_bHasFog) {
				if (!m_Fog.gameObject.activeSelf) {
					m_Fog.gameObject.SetActive(true);
				}
			} else {
				if(m_Fog.gameObject.activeSelf) {
					m_Fog.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Write-only, like BatLeftCount.
	/// </summary>
	public int FogLeftCount {
		set { 
			m_lbFogCount.text = value.ToString();
		}
	}


	/// <summary>
	/// Quake Item
	/// </summary>
	private UI2DSprite m_spQuake;
	private UILabel m_lbQuakeCount;
	private bool m_bHasQuake;

	public bool HasQuake {
		get { return m_bHasQuake;}
		set { 
			m_bHasQuake = value; 
			// Same toggle pattern as HasBat.
			if (m_bHasQuake) {
				if (!m_spQuake.gameObject.activeSelf) {
					m_spQuake.gameObject.SetActive(true);
				}
			} else {
				if(m_spQuake.gameObject.activeSelf) {
					m_spQuake.gameObject.SetActive(false);
				}
			}
		}
	}

	private int m_iCountLeftQuake;

	public int QuakeLeftCount {
		get { return m_iCountLeftQuake;}
		set { 
			m_iCountLeftQuake = value;			

			// Zero or below shows !!! instead of a number. The stored count changes at once, but
			// the label changes only after CoTweenMissionLabel's 0.7 s delay.
			string strValue = m_iCountLeftQuake.ToString();

			if (m_iCountLeftQuake <= 0) {
				strValue = "!!!";
			}

			StartCoroutine(CoTweenMissionLabel(m_lbQuakeCount.gameObject, strValue));
		}
	}




	private int m_iDepth;
	public int Depth {
		get { return m_iDepth;}
		set { 
			m_iDepth = value; 
			m_lbDepth.text = m_iDepth.ToString();
		}
	}

	/// <summary>
	/// Resolves every widget by its child path. The setters dereference these fields, so they can
	/// only run after Awake, and a renamed child makes its lookup throw.
	/// </summary>
	private void Awake () {
		m_lbScorePoint = transform.FindChild("ScorePoint").FindChild("ScorePointLabel").GetComponent<UILabel>();
		m_lbGoldPoint = transform.FindChild("Gold").FindChild("GoldPointLabel").GetComponent<UILabel>();
		m_spScorePointGauge = transform.FindChild("ScorePoint").FindChild("bar").FindChild("gauge").GetComponent<UI2DSprite>();
		m_spScorePointTarget1 = transform.FindChild("ScorePoint").FindChild("bar").FindChild("ScorePointTarget1").GetComponent<UI2DSprite>();
		m_spScorePointTarget2 = transform.FindChild("ScorePoint").FindChild("bar").FindChild("ScorePointTarget2").GetComponent<UI2DSprite>();
		m_spScorePointTarget3 = transform.FindChild("ScorePoint").FindChild("bar").FindChild("ScorePointTarget3").GetComponent<UI2DSprite>();

        m_ScoreMission = transform.FindChild("MissionArea").FindChild("ScoreMission").gameObject;
        m_PercentMission = transform.FindChild("MissionArea").FindChild("PercentMission").gameObject;
        m_TreasureMission = transform.FindChild("MissionArea").FindChild("TreasureMission").gameObject;
        m_SetMission = transform.FindChild("MissionArea").FindChild("SetMission").gameObject;

		m_lbScoreMission = m_ScoreMission.transform.FindChild("ScoreLabel").GetComponent<UILabel>();
		m_lbPercentMission = m_PercentMission.transform.FindChild("PercentLabel").GetComponent<UILabel>();
		m_lbTreasureMission_Count = m_TreasureMission.transform.FindChild("MissionCount").GetComponent<UILabel>();
		m_lbTreasureMission_Target = m_TreasureMission.transform.FindChild("MissionTarget").GetComponent<UILabel>();

		m_lbSetMission_Count = m_SetMission.transform.FindChild("MissionCount").GetComponent<UILabel>();
		m_lbSetMission_Target = m_SetMission.transform.FindChild("MissionTarget").GetComponent<UILabel>();

		m_objItem = transform.FindChild("Item").gameObject;
		m_lbItemCount1 = transform.FindChild("Item").FindChild("ItemCountLabel").GetComponent<UILabel>();

		m_lbDepth = transform.FindChild("Depth").FindChild("DepthLabel").GetComponent<UILabel>();

		m_spQuake = transform.FindChild("Quake").GetComponent<UI2DSprite>();
		m_lbQuakeCount = transform.FindChild("Quake").FindChild("CountLabel").GetComponent<UILabel>();

		m_Fog = transform.FindChild("Fog").GetComponent<UI2DSprite>();
		m_lbFogCount = transform.FindChild("Fog").FindChild("CountLabel").GetComponent<UILabel>();
		
		m_Bat = transform.FindChild("Bat").GetComponent<UI2DSprite>();
		m_lbBatCount = transform.FindChild("Bat").FindChild("CountLabel").GetComponent<UILabel>();
		
		m_lbMoves = transform.FindChild("MovesArea").FindChild("MovesLabel").GetComponent<UILabel>();

		m_LeftMoveAlarm = transform.FindChild("MovesArea").FindChild("MovesLabel").FindChild("Alarm");

		m_AddMoveButton = transform.FindChild("AddMoveButton");
	}

	/// <summary>
	/// Hides the add-move button and the bat, empties the gauge and pins the edge controls to the
	/// current screen width.
	/// </summary>
	private void Start() {
		m_AddMoveButton.gameObject.SetActive(false);
		HasBat = false;
		m_spScorePointGauge.fillAmount = 0;

		UpdateControlPositions();
    }

    private void UpdateControlPositions()
    {

        UIWidget widget = transform.FindChild("Depth").transform.GetComponent<UIWidget>();
        float widget_width = widget.width;
        float widget_height = widget.height;
        float widget_localP_x = widget.transform.localPosition.x;
        float widget_localP_y = widget.transform.localPosition.y;


        // Converts the screen width to a UI that is 1024 units high: on 1920x1080, 1024/1080*1920
        // ≈ 1820.4, so Depth goes to x ≈ -902.2 (8 units in from the left edge) and PauseButton to
        // 910.2 minus its width minus 2.
        float aspect_ratio = (1024f / NGUITools.screenSize.y);
        // 해상도에 맞게 조정
        float adjust_for_aspect_ratio = aspect_ratio * NGUITools.screenSize.x;
        widget_localP_x = ((-(adjust_for_aspect_ratio) / 2) + 8);

        // Only x is recomputed; y, width and height are the values read above.
        widget.SetRect(widget_localP_x, widget_localP_y, widget_width, widget_height);

        widget = transform.FindChild("PauseButton").transform.GetComponent<UIWidget>();
        widget_width = widget.width;
        widget_height = widget.height;
        widget_localP_x = widget.transform.localPosition.x;
        widget_localP_y = widget.transform.localPosition.y;

        widget_localP_x = (((adjust_for_aspect_ratio) / 2) - (widget_width) - 2);
        widget.SetRect(widget_localP_x, widget_localP_y, widget_width, widget_height);
        
    }

    /// <summary>
    /// Waits 0.7 s, swaps the label text, then runs a 0.5 s punch scale tween toward the scale
    /// captured at the start; the whole run lasts about 1.2 s.
    /// </summary>
    public IEnumerator CoTweenMissionLabel(GameObject go, string strChangeText)
    {
        Vector3 vecCurScale = go.transform.localScale;

        yield return new WaitForSeconds(0.7f);
        go.GetComponent<UILabel>().text = strChangeText;

        LeanTween.scale(go.gameObject, vecCurScale, 0.5f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.5f);

    }

    /// <summary>
    /// Waits 0.3 s, sets the text, grows the label by 0.1 on x and y over 0.2 s, then returns it to
    /// the captured scale over 0.1 s.
    /// </summary>
    public IEnumerator CoTweenMoveLabel( GameObject obj, string strChangeText)
    {
        Vector3 vecCurScale = obj.transform.localScale;

        yield return new WaitForSeconds(0.3f);
        obj.GetComponent<UILabel>().text = strChangeText;

        LeanTween.scale(obj.gameObject, new Vector3(vecCurScale.x + 0.1f, vecCurScale.y + 0.1f), 0.2f ).setEase(LeanTweenType.easeOutBounce);
        yield return new WaitForSeconds(0.2f);
        LeanTween.scale(obj.gameObject, vecCurScale, 0.1f).setEase(LeanTweenType.notUsed);
        yield return new WaitForSeconds(0.1f);

    }

    /// <summary>
    /// Slides the object to local x -33 when bIn is true, otherwise to -234, over 0.2 s, and waits
    /// for the slide to finish.
    /// </summary>
    public IEnumerator CoTweenKid( GameObject obj , bool bIn = true )
    {
        if (bIn)
        {
            LeanTween.moveLocalX  (obj.gameObject, -33, 0.2f).setEase(LeanTweenType.easeOutBounce);
			
        }
        else 
        {
            LeanTween.moveLocalX(obj.gameObject, -234, 0.2f).setEase(LeanTweenType.easeOutBounce);
        }
        yield return new WaitForSeconds(0.2f);
        
        
    }

    public void OnAddMoveButtonClick () {
		StartCoroutine(CoAddMoves());
	}

	/// <summary>
	/// Asks for confirmation with menu mode on, and a cancel clears menu mode and stops. The
	/// diamond balance is checked against the retry price before the server call. Only a successful
	/// server result adds five moves and deducts the price locally.
	/// </summary>
	private IEnumerator CoAddMoves () {
		CGameManager.THIS.IBuyNowPanel.Title	= Localization.Get ("AddMoves");
		CGameManager.THIS.IBuyNowPanel.Message	= Localization.Get ("Purchasenow");
		CGameManager.THIS.MenuMode = true;
		yield return StartCoroutine(CCoFuncEx.CoShowBuyNowPanel(CGameManager.THIS.IBuyNowPanel));
		if (!CGameManager.THIS.IBuyNowPanel.Result) {
			CGameManager.THIS.MenuMode = false;
			yield break;
		}
		if (CUserInfo.Instance.Diamond < CConfigEx.ConfigInfo.Retry_Level_Price) {
			CGameManager.THIS.ReqShowPanel(CGameManager.THIS.INotEnoughDiamondPanel.gameObject, true, false);
			yield break;
		}
		CGameManager.THIS.ILoadingProgress.Message = Localization.Get("ConnectingToServer");
		CGameManager.THIS.ShowLoadingProgress(true);
		yield return StartCoroutine(CServerManager.Instance.CoRetryLevel());
		CGameManager.THIS.ShowLoadingProgress(false);
		if (CServerManager.Instance.RetryLevelResult) {
			CGameManager.THIS.LeftMoves += 5;
			CUserInfo.Instance.Diamond -= CConfigEx.ConfigInfo.Retry_Level_Price;
		}
		CGameManager.THIS.MenuMode = false;
	}
	
	/// <summary>
	/// Ignored before the level starts or after it completes; the option panel is refreshed before
	/// it is shown.
	/// </summary>
	public void OnGamePauseButtonClick () {
		if (!CGameManager.THIS.LevelStarted || CGameManager.THIS.LevelCompleted) {
			return;
		}
		CGameManager.THIS.IOptionPanel.Refresh();
		CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IOptionPanel.gameObject, true, false);
	}

	public void ShowQuakeAnimation () {
		StartCoroutine(CoTweenQuakeButton());
	}
	
	/// <summary>
	/// Runs one grow-and-shrink pass for each value from count-1 up to the current count. With 3
	/// left, it shows 3, grows to 1.5x over 0.3 s, shrinks back and waits 0.5 s, then waits 2 s
	/// more. With 0 left the loop does not run and only the 2 s wait remains.
	/// </summary>
	public IEnumerator CoTweenQuakeButton () {
		Vector3 vecCurScale = m_spQuake.transform.localScale;
		Vector3 vecBigScale = Vector3.zero;
		vecBigScale.x = vecCurScale.x * 1.5f;
		vecBigScale.y = vecCurScale.y * 1.5f;

		int iStartCount = QuakeLeftCount - 1;
		if (iStartCount < 0) {
			iStartCount = 0;
		}

		for (int i = iStartCount; i < QuakeLeftCount; i ++) {
			m_lbQuakeCount.text = (i + 1).ToString();
            LeanTween.scale(m_spQuake.gameObject, vecBigScale, 0.3f).setEase(LeanTweenType.easeOutBounce);
			yield return new WaitForSeconds(0.3f);
            LeanTween.scale(m_spQuake.gameObject, vecCurScale, 0.1f).setEase(LeanTweenType.easeOutBounce);
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(2.0f);
	}

}
