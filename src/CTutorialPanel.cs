/*
 * Runs a tutorial panel. It takes a numeric CodeId, fills the hero speech bubble, the title and
 * the description with localized text, and then either reveals a prebuilt example under LevelBase
 * or builds a small grid of blocks under Base and animates it. Awake resolves every child object
 * once by fixed name, so those names must exist in the hierarchy before Refresh is called. Refresh
 * hides all alarms and block examples, then dispatches on CodeId to one Show method. The
 * grid-building Show methods instantiate the game manager's tutorial block prefab at fixed cells
 * and sort some of the blocks into the m_group lists. They then start a coroutine that reads those
 * lists by index. Each coroutine ends by calling its Replay method, which resets what was moved or
 * hidden and starts the coroutine again, so the demonstration loops until its coroutines are
 * stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTutorialPanel : MonoBehaviour {

	/// <summary>
	/// Found by name in Awake. It supplies the block prefab and the block sprites, and it receives
	/// the close request from OnOK.
	/// </summary>
	CGameManager m_gm;

	// Variables
	GameObject m_Hero;
	GameObject m_Title;
	GameObject m_Desc;

	// Tutorial Base
	GameObject m_Base;
	GameObject m_LevelBase;
	/// <summary>
	/// Block instances that one tutorial's coroutine moves or hides together. Which cells a list
	/// holds depends on the Show method that filled it, and the coroutines index into the lists by
	/// fixed position, so the order of the Add calls is part of the animation.
	/// </summary>
	List< GameObject > m_group1 = new List< GameObject >();
	List< GameObject > m_group2 = new List< GameObject >();
	List< GameObject > m_group3 = new List< GameObject >();
	List< GameObject > m_group4 = new List< GameObject >();
	List< GameObject > m_group5 = new List< GameObject >();
	List< GameObject > m_group6 = new List< GameObject >();
	List< GameObject > m_group7 = new List< GameObject >();
	List< GameObject > m_group8 = new List< GameObject >();
	List< GameObject > m_group9 = new List< GameObject >();

	// Hand and Effects
	GameObject			m_Hand;
	/// <summary>
	/// Both effects are children of the hand, so they follow it as LeanTween moves the hand.
	/// </summary>
	GameObject			m_TouchEffect;
	GameObject			m_MoveEffect;

	// Alarms
	GameObject			m_QuakeAlarm;
	GameObject			m_BatAlarm;
	GameObject			m_FogAlarm;

	// Quake		
	UILabel				m_lbQuake;

	// Special Block Tutorial
	GameObject m_IceTutorial;
	GameObject m_ClockworkTutorial;
	GameObject m_StrongBlockTutorial;
	GameObject m_IronBlockTutorial;
	GameObject m_IceMakerTutorial;
	GameObject m_BatTutorial;
	GameObject m_FogTutorial;
	GameObject m_SpiderBlockTutorial;
	GameObject m_SmokeBlockTutorial;

	/// <summary>
	/// Caches every child the panel toggles or writes. A missing name leaves FindChild returning
	/// null, and the following .gameObject or GetComponent call then throws here rather than later
	/// in Refresh.
	/// </summary>
	void Awake()
	{
		// GameObject.Find returns null when no active object has this name, which would make
		// GetComponent throw.
		m_gm = GameObject.Find ("GameManager").GetComponent< CGameManager >();

		m_Hero = transform.FindChild ("Hero").gameObject;
		m_Title = transform.FindChild ("Title").gameObject;
		m_Desc = transform.FindChild ("Desc").gameObject;

		m_Base = transform.FindChild ("Base").gameObject;
		// LevelBase sits under Base, so the prebuilt block examples and the hand share Base's
		// local space.
		m_LevelBase = m_Base.transform.FindChild ("LevelBase").gameObject;

		m_QuakeAlarm = transform.FindChild ("QuakeAlarm").gameObject;
		m_BatAlarm = transform.FindChild ("BatAlarm").gameObject;
		m_FogAlarm = transform.FindChild ("FogAlarm").gameObject;

		m_lbQuake = m_QuakeAlarm.transform.FindChild( "CountLabel" ).GetComponent< UILabel >();

		m_Hand = m_Base.transform.FindChild ("Hand").gameObject;
		m_TouchEffect = m_Base.transform.FindChild ("Hand").FindChild ("TouchEffect").gameObject;
		m_MoveEffect = m_Base.transform.FindChild ("Hand").FindChild ("MoveEffect").gameObject;

		// Each prebuilt example is looked up under LevelBase, not under the panel root.
		m_IceTutorial = m_LevelBase.transform.FindChild("IceTutorial").gameObject;
		m_ClockworkTutorial = m_LevelBase.transform.FindChild("ClockworkTutorial").gameObject;
		m_StrongBlockTutorial = m_LevelBase.transform.FindChild("StrongBlockTutorial").gameObject;
		m_IronBlockTutorial = m_LevelBase.transform.FindChild("IronBlockTutorial").gameObject;
		m_IceMakerTutorial = m_LevelBase.transform.FindChild ("IceMakerTutorial").gameObject;
		m_BatTutorial = m_LevelBase.transform.FindChild("BatTutorial").gameObject;
		m_FogTutorial = m_LevelBase.transform.FindChild("FogTutorial").gameObject;
		m_SpiderBlockTutorial = m_LevelBase.transform.FindChild("SpiderBlockTutorial").gameObject;
		m_SmokeBlockTutorial = m_LevelBase.transform.FindChild("SmokeBlockTutorial").gameObject;
	}
		
	/// <summary>
	/// Chosen by the caller before Refresh runs. Only the values listed in the switch produce
	/// content.
	/// </summary>
	[HideInInspector]
	public int	CodeId;

	/// <summary>
	/// Shows the tutorial selected by CodeId. Everything revealed by the special-block branches is
	/// hidden first, so only one example is visible after a call.
	/// </summary>
	public void Refresh()
	{
		// Alarms and examples are reset before the switch, so a CodeId that matches no case leaves
		// them all hidden.
		m_QuakeAlarm.SetActive( false );
		m_BatAlarm.SetActive (false);
		m_FogAlarm.SetActive (false);

		m_IceTutorial.SetActive (false);
		m_ClockworkTutorial.SetActive (false);
		m_StrongBlockTutorial.SetActive (false);
		m_IronBlockTutorial.SetActive (false);
		m_IceMakerTutorial.SetActive (false);
		m_BatTutorial.SetActive (false);
		m_FogTutorial.SetActive (false);
		m_SpiderBlockTutorial.SetActive (false);
		m_SmokeBlockTutorial.SetActive (false);

		// Cases 5, 7 and 9 and any unlisted value, for example 3, end after the reset above with
		// no text set and no animation started.
		switch( CodeId )
		{
		case 1:						// Touch Tutorial
			ShowTouchTutorial();
			break;

		case 2:						// Gold Finger Tutorial
			ShowGoldFingerTutorial();
			break;

		case 5:
			break;

		case 7:
			break;

		case 9:
			break;


			// Special Block
		case 12:
			ShowIceTutorial();
			break;

		case 16:
			ShowClockworkTutorial();
			break;

		case 21:
			ShowIronBlockTutorial();
			break;

		case 35:
			ShowSmokeBlockTutorial();
			break;

		case 46:
			ShowIceMakerTutorial();
			break;

		case 58:
			ShowSpiderBlockTutorial();
			break;
		}
	}

	/// <summary>
	/// Closing is left to the game manager's ShowTutorialPanel, called with false and 0. This
	/// method changes nothing on the panel itself.
	/// </summary>
	public void OnOK()
	{
		m_gm.ShowTutorialPanel (false, 0);
	}

	/// <summary>
	/// Shows the fog alarm next to the prebuilt fog example and hides the hand, because this
	/// example has no touch demonstration.
	/// </summary>
	void ShowFogTutorial()
	{
		m_FogAlarm.SetActive (true);

		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("StrangeWeather");
		m_Title.GetComponent<UILabel>().text = Localization.Get("FOG");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("TheFOGmakesBlocks");

		m_FogTutorial.SetActive (true);
		m_Hand.SetActive (false);
	}

	void ShowBatTutorial()
	{
		m_BatAlarm.SetActive (true);

		// The speech text is written to the Label under Hero/Speak, looked up again on every call.
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("OHBAT");
		m_Title.GetComponent<UILabel>().text = Localization.Get("BAT");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("TheBATmakesBlocks");

		m_BatTutorial.SetActive (true);
		m_Hand.SetActive (false);
	}
		
	/// <summary>
	/// Iron and spider examples point the hand at local (33, 39) in Base space. The ice and smoke
	/// examples use (-54, 40) instead.
	/// </summary>
	void ShowIronBlockTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("WhatisTHIS");
		m_Hand.SetActive (true);
		m_Title.GetComponent<UILabel>().text = Localization.Get("IRONBLOCK");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("IRONBLOCKcrusheswhen");

		m_IronBlockTutorial.SetActive (true);
		m_Hand.transform.localPosition = new Vector3 (33f, 39f, 0f);
	}
		
	void ShowSpiderBlockTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("WhatisTHIS");
		m_Hand.SetActive (true);
		m_Title.GetComponent<UILabel>().text = Localization.Get("SPIDERBLOCK");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("SPIDERBLOCKcrusheswhen");

		m_SpiderBlockTutorial.SetActive (true);
		m_Hand.transform.localPosition = new Vector3 (33f, 39f, 0f);
	}

	/// <summary>
	/// Like the ice maker and clockwork examples, this one shows only text and the prebuilt
	/// example, with the hand hidden.
	/// </summary>
	void ShowStrongBlockTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("WhatisTHIS");
		m_Title.GetComponent<UILabel>().text = Localization.Get("STRONGBLOCK");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("CCannotbecrushedATONCE");

		m_StrongBlockTutorial.SetActive (true);
		m_Hand.SetActive (false);
	}
		
	void ShowIceMakerTutorial()
	{		
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("WhatisTHIS");
		m_Title.GetComponent<UILabel>().text = Localization.Get("ICEMAKER");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("ICEMAKERFREEZEstheSURROUNDINGblock");

		m_IceMakerTutorial.SetActive (true);
		m_Hand.SetActive( false );
	}

	void ShowClockworkTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("WhatisTHIS");
		m_Title.GetComponent<UILabel>().text = Localization.Get("OLDGEAR");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("OLDGEARtwirlsSURROUNDINGblocks");

		m_ClockworkTutorial.SetActive (true);
		m_Hand.SetActive( false );
	}

	/// <summary>
	/// The hand is activated before it is placed at (-54, 40), so it appears directly at that cell.
	/// </summary>
	void ShowIceTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("HowdoICRUSHit");
		m_Title.GetComponent<UILabel>().text = Localization.Get("ICEBLOCK");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("ICEBLOCKcrusheswhen");

		m_IceTutorial.SetActive (true);
		m_Hand.SetActive (true);
		m_Hand.transform.localPosition = new Vector3 (-54f, 40f, 0f);
	}

	void ShowSmokeBlockTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("HowdoICRUSHit");
		m_Title.GetComponent<UILabel>().text = Localization.Get("SMOKEBLOCK");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("SMOKEBLOCKcrusheswhen");

		m_SmokeBlockTutorial.SetActive (true);
		m_Hand.SetActive (true);
		m_Hand.transform.localPosition = new Vector3 (-54f, 40f, 0f);
	}

	/// <summary>
	/// Builds a 4-by-4 block grid under Base and starts the looping quake animation. Columns sit at
	/// x = -109, -39, 31 and 101, and rows at y = 99, 29, -41 and -111, each 70 units apart.
	/// </summary>
	void ShowQuakeTutorial()
	{
		m_QuakeAlarm.SetActive( true );

		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("ItisEarthquake");
		m_Title.GetComponent< UILabel >().text = Localization.Get("EARTHQUAKE");
		m_Desc.GetComponent< UILabel >().text = Localization.Get("EarthquakewillCrush");

		m_Hand.SetActive( false );

		// One Vector3 is reused for every block. Only x and y change, so z stays 0.
		Vector3 pos = Vector3.zero;
		GameObject tObj;

		// Group 1
		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 99f;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );
		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = 99f;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		// Group 3 blocks start at y = 700, above the grid. CoShowAnimation_Quake later drops them
		// into the cells that group 1 leaves empty.
		pos.x = 31f; pos.y = 700f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_5_1;
		tObj.transform.localPosition = pos;
		m_group3.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 29f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 700f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_5_1;
		m_group3.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		// This block at (-39, 29) joins no group, so no animation step moves or hides it.
		pos.x = -39f; pos.y = 29f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = 29f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = 29f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_4_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		// The bottom two rows mostly join no group and stay fixed as the backdrop. Only (31, -41)
		// and (101, -41) go into group 1.
		pos.x = -109f; pos.y = -41f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = -41f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = -41f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = -41f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = -111f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = -111f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = -111f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = -111f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		// Both falling blocks stay hidden until the coroutine shows them just before they drop.
		m_group3[ 0 ].SetActive( false );
		m_group3[ 1 ].SetActive( false );

		StartCoroutine( CoShowAnimation_Quake() );
	}

	/// <summary>
	/// Builds the same 4-by-4 grid for the free-move demonstration. Group 1 holds the six blocks
	/// using spBlock_1_1 that end up matched. Group 2 holds the three blocks at y = 29 that the
	/// dragged block passes through.
	/// </summary>
	void ShowGoldFingerTutorial()
	{
		Vector3 pos = Vector3.zero;
		GameObject tObj;

		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("AWESOME");
		m_Title.GetComponent<UILabel>().text = Localization.Get("FREEMOVE");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("DragBlockforFreeSwitching");

		// The first block at (-109, 99) joins no group. Group 1's index 3 is the block at (-109,
		// 29), and that index is the one the coroutine drags.
		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		// Added fourth, so it becomes m_group1[3], the block the coroutine drags along row y = 29.
		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 29f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = 29f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = 29f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = 29f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = -41f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = -41f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = -41f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_5_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = -41f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = -111f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = -111f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = -111f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = -111f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		StartCoroutine( CoShowAnimation_GoldFinger() );
	}

	/// <summary>
	/// Moves the hand onto m_group1[3] and drags it right along its row. At each step the dragged
	/// block and the next group 2 block swap places. Then all of group 1 is hidden as a match, and
	/// the loop restarts through Replay_GoldFinger.
	/// </summary>
	IEnumerator CoShowAnimation_GoldFinger()
	{
		yield return new WaitForSeconds (0.2f);

		Vector3 posMove = Vector3.zero;
		Vector3 posOld = Vector3.zero;

		// Move Hand
		posMove = m_group1[ 3 ].transform.localPosition;
		// The hand is offset 12 units left and 8 up from the block centre. For the block at (-109,
		// 29) the hand goes to (-121, 37).
		posMove.x -= 12f; posMove.y += 8f;
		LeanTween.moveLocal( m_Hand, posMove, 0.25f );

		yield return new WaitForSeconds (0.35f);

		// Show Move Effect
		m_MoveEffect.SetActive( true );

		// Only x changes, so the hand slides along the same row to (60, 37) over 0.6 s while the
		// three 0.2 s swaps below play.
		posMove.x = 60f;
		LeanTween.moveLocal( m_Hand, posMove, 0.6f );

		// Block 1 - 1
		posOld = m_group1[ 3 ].transform.localPosition;
		// Swap one: the dragged block tweens into group2[0]'s cell while group2[0] tweens back
		// into the cell the dragged block left.
		posMove = m_group2[ 0 ].transform.localPosition;

		LeanTween.moveLocal( m_group1[ 3 ], posMove, 0.2f );

		// ------
		posMove = posOld;
		// This value is not read before the next step reassigns posOld.
		posOld = m_group2[ 0 ].transform.localPosition;
		LeanTween.moveLocal( m_group2[ 0 ], posMove, 0.2f );

		yield return new WaitForSeconds (0.2f);

		// Block 2 - 1
		posOld = m_group1[ 3 ].transform.localPosition;
		posMove = m_group2[ 1 ].transform.localPosition;
		LeanTween.moveLocal( m_group1[ 3 ], posMove, 0.2f );

		// ------
		posMove = posOld;
		posOld = m_group2[ 1 ].transform.localPosition;
		LeanTween.moveLocal( m_group2[ 1 ], posMove, 0.2f );

		yield return new WaitForSeconds (0.2f);

		// Block 3 - 1
		posOld = m_group1[ 3 ].transform.localPosition;
		posMove = m_group2[ 2 ].transform.localPosition;
		LeanTween.moveLocal( m_group1[ 3 ], posMove, 0.2f );

		// ------
		posMove = posOld;
		posOld = m_group2[ 2 ].transform.localPosition;
		LeanTween.moveLocal( m_group2[ 2 ], posMove, 0.2f );

		yield return new WaitForSeconds (0.3f);

		// Hide Move Effect
		m_MoveEffect.SetActive( false );

		yield return new WaitForSeconds (0.2f);

		// BlockHide
		for( int i = 0; i < m_group1.Count; i++ )
		{
			// Hiding all of group 1 at once removes the row at y = 99 from x = -39 to 101 and the
			// column at x = 101, including the dragged block that just arrived at (101, 29).
			m_group1[ i ].SetActive( false );
		}

		yield return new WaitForSeconds (0.65f);

		Replay_GoldFinger();
	}

	/// <summary>
	/// Reactivates group 1 and puts the dragged block and the three group 2 blocks back at their
	/// row y = 29 cells before restarting the coroutine. No other block is moved by the animation.
	/// </summary>
	void Replay_GoldFinger()
	{
		// Block Show
		for( int i = 0; i < m_group1.Count; i++ )
		{
			m_group1[ i ].SetActive( true );
		}

		Vector3 pos = Vector3.zero;
		pos.x = -109f; pos.y = 29f;
		// The dragged block returns to (-109, 29). Group 2 returns to x = -39, 31 and 101 in index
		// order.
		m_group1[ 3 ].transform.localPosition = pos;

		pos.x = -39f; pos.y = 29f;
		m_group2[ 0 ].transform.localPosition = pos;
		pos.x = 31f; pos.y = 29f;
		m_group2[ 1 ].transform.localPosition = pos;
		pos.x = 101f; pos.y = 29f;
		m_group2[ 2 ].transform.localPosition = pos;

		StartCoroutine( CoShowAnimation_GoldFinger() );
	}

	/// <summary>
	/// Builds the tap-to-match grid. Group 1 is the two top-left blocks using the prefab's own
	/// sprite. Group 2 is three blocks using spBlock_3_1 on row y = 29. Group 3 is the two
	/// spBlock_1_1 blocks in column x = -109 at the bottom. Group 5 is the single block at (31, 99)
	/// that falls after group 2 is cleared.
	/// </summary>
	void ShowTouchTutorial()
	{
		m_Hero.transform.FindChild("Speak").FindChild("Label").GetComponent< UILabel >().text = Localization.Get("ItisaPieceofCake");
		m_Title.GetComponent<UILabel>().text = Localization.Get("MatchBlocks");
		m_Desc.GetComponent<UILabel>().text = Localization.Get("Match2ormoreSameColoredBlocks");

		Vector3 pos = Vector3.zero;
		GameObject tObj;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 99f;
		// No sprite is assigned here, so this block keeps whatever sprite the tutorial block
		// prefab carries.
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = 99f;
		tObj.transform.localPosition = pos;
		m_group1.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;
		// This block sits directly above group2[2], at (31, 29), so it can drop into that cell
		// once group 2 is hidden.
		m_group5.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = 99f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = 29f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = 29f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = 29f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_3_1;
		tObj.transform.localPosition = pos;
		m_group2.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = 29f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_4_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = -41f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		// Group 3 holds (-109, -41) and, further down, (-109, -111), the vertical pair tapped
		// last.
		m_group3.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = -41f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = -41f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = -41f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -109f; pos.y = -111f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_1_1;
		m_group3.Add( tObj );

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = -39f; pos.y = -111f;
		tObj.transform.localPosition = pos;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 31f; pos.y = -111f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		tObj = NGUITools.AddChild( m_Base, m_gm.m_TutorialBlock );
		pos.x = 101f; pos.y = -111f;
		tObj.GetComponent<UI2DSprite>().sprite2D = m_gm.spBlock_2_1;
		tObj.transform.localPosition = pos;

		StartCoroutine( CoShowAnimation_Touch() );
	}

	/// <summary>
	/// Taps the three matches in order: group 1, group 2, then group 3. Each tap moves the hand,
	/// hides the group, and flashes the touch effect. A 0.35 s wait separates each hand move from
	/// its tap.
	/// </summary>
	IEnumerator CoShowAnimation_Touch()
	{
		yield return new WaitForSeconds (0.2f);

		Vector3 posMove = Vector3.zero;

		// Move Hand
		posMove = m_group1[ 0 ].transform.localPosition;
		// The same (-12, +8) offset as in the free-move demo. For (-109, 99) the hand goes to
		// (-121, 107).
		posMove.x -= 12f; posMove.y += 8f;
		LeanTween.moveLocal( m_Hand, posMove, 0.25f );

		yield return new WaitForSeconds (0.35f);

		// Block Hide
		for( int i = 0; i < m_group1.Count; i++ )
		{
			m_group1[ i ].SetActive( false );
		}

		// Play Touch Effect
		m_TouchEffect.SetActive( true );

		yield return new WaitForSeconds (0.35f);
		m_TouchEffect.SetActive( false );
		// The effect is shown for 0.35 s, then deactivated, and its TweenScale is played forward,
		// ready for the next activation.
		m_TouchEffect.GetComponent< TweenScale >().PlayForward();

		// ========
		posMove = m_group2[ 0 ].transform.localPosition;
		posMove.x -= 12f; posMove.y += 8f;
		LeanTween.moveLocal( m_Hand, posMove, 0.25f );

		yield return new WaitForSeconds (0.35f);

		// Block Hide
		for( int i = 0; i < m_group2.Count; i++ )
		{
			m_group2[ i ].SetActive( false );
		}

		posMove = m_group2[ 2 ].transform.localPosition;
		// Once group 2 is hidden, the block above (31, 29) falls into that empty cell over 0.15 s.
		LeanTween.moveLocal( m_group5[ 0 ], posMove, 0.15f );

		// Play Touch Effect
		m_TouchEffect.SetActive( true );

		yield return new WaitForSeconds (0.35f);
		m_TouchEffect.SetActive( false );
		m_TouchEffect.GetComponent< TweenScale >().PlayForward();

		// ========
		posMove = m_group3[ 0 ].transform.localPosition;
		posMove.x -= 12f; posMove.y += 8f;
		LeanTween.moveLocal( m_Hand, posMove, 0.25f );

		yield return new WaitForSeconds (0.35f);

		// Block Hide
		for( int i = 0; i < m_group3.Count; i++ )
		{
			m_group3[ i ].SetActive( false );
		}

		// Play Touch Effect
		m_TouchEffect.SetActive( true );

		// The last tap holds its effect for 0.55 s, longer than the others, before the loop
		// restarts.
		yield return new WaitForSeconds (0.55f);
		m_TouchEffect.SetActive( false );
		m_TouchEffect.GetComponent< TweenScale >().PlayForward();

		// ========
		Replay_Touch();
	}

	/// <summary>
	/// Reactivates all three tapped groups and returns the fallen block to (31, 99). The hand is
	/// not reset, so its next move starts from wherever the last tap left it.
	/// </summary>
	void Replay_Touch()
	{
		// Block Show
		for( int i = 0; i < m_group1.Count; i++ )
		{
			m_group1[ i ].SetActive( true );
		}
		for( int i = 0; i < m_group2.Count; i++ )
		{
			m_group2[ i ].SetActive( true );
		}
		for( int i = 0; i < m_group3.Count; i++ )
		{
			m_group3[ i ].SetActive( true );
		}

		Vector3 pos = Vector3.zero;
		pos.x = 31f; pos.y = 99f;
		m_group5[ 0 ].transform.localPosition = pos;

		StartCoroutine( CoShowAnimation_Touch() );
	}

	/// <summary>
	/// Counts down on the alarm label, shakes LevelBase, throws the five group 1 blocks off the
	/// grid, bounces group 2 down, and drops the two group 3 blocks into the gaps. It then waits 3
	/// s and replays.
	/// </summary>
	IEnumerator CoShowAnimation_Quake()
	{
		// CountTween
		StartCoroutine( CoTweenCountLabel( m_lbQuake.gameObject, "2" ) ); 
		// The count coroutines are started without being awaited, so the 0.5 s waits here set the
		// pace of "2", "1" and "!!!". Each label coroutine's own 0.7 s wait does not hold this one
		// up.
		yield return new WaitForSeconds (0.5f);
		StartCoroutine( CoTweenCountLabel( m_lbQuake.gameObject, "1" ) ); 

		yield return new WaitForSeconds (0.5f);
		StartCoroutine( CoTweenCountLabel( m_lbQuake.gameObject, "!!!" ) ); 

		// After "!!!", LevelBase is shaken along x with the shake ease for three repeats, and the
		// blocks start falling 0.5 s after the shake begins.
		yield return new WaitForSeconds (0.7f);
		// Quake
		LeanTween.moveX( m_LevelBase.gameObject, 0.05f, 0.2f).setEase(LeanTweenType.easeShake).setRepeat(3);

		yield return new WaitForSeconds (0.5f);

		// Drops
		Vector3 curPos = Vector3.zero;
		Vector3 posOld = Vector3.zero;

		// Indices 0 to 4 cover all five group 1 blocks. The loop would throw if the quake grid had
		// added fewer.
		for( int i = 0; i < 5; i++ )
		{
			curPos = m_group1[ i ].transform.localPosition;
			Vector3 posTarget = curPos;


			// The sideways distance is picked per block from 100 to 200 units, so each loop
			// scatters differently.
			float fTargetX1 = Random.Range( 100f, 200f );
			float fTargetX2 = Random.Range( 200f, 300f );

			bool bRight = false;
			// Indices 3 and 4 are the blocks at (31, -41) and (101, -41), on the right half, and
			// they fly right. Indices 0 to 2 fly left.
			if( i > 2 ) bRight = true;

			if( bRight ) 
			{
				posTarget.x += fTargetX1;
			}
			else
			{
				posTarget.x -= fTargetX1;
			}

			// The end point lies 900 units below the start, well past the bottom row at -111.
			posTarget.y -= 900f;
			posTarget.z = 1f;

			if( bRight ) 
			{
			// The four points run from the cell out sideways and down. For the block at (-109, 99)
			// with a sideways pick of 150 going left, they are (-109, 99), (-259, 89), (-259, -1)
			// and (-259, -801). The quint ease-in makes the block start slowly and then speed up
			// over 0.75 s.
			LeanTween.moveLocal( m_group1[ i ], 
					new Vector3[] { 
					curPos, 
					new Vector3( curPos.x + fTargetX1, curPos.y - 10f, curPos.z ), 
					new Vector3( curPos.x + fTargetX1, curPos.y - 100f, curPos.z ), 
					new Vector3( posTarget.x, posTarget.y, curPos.z ) }, 
					0.75f).setEase(LeanTweenType.easeInQuint );
			}
			else
			{
			LeanTween.moveLocal( m_group1[ i ], 
					new Vector3[] { 
					curPos, 
					new Vector3( curPos.x - fTargetX1, curPos.y - 10f, curPos.z ), 
					new Vector3( curPos.x - fTargetX1, curPos.y - 100f, curPos.z ), 
					new Vector3( posTarget.x, posTarget.y, posTarget.z ) }, 
					0.75f).setEase(LeanTweenType.easeInQuint );
			}
		}

		// The 0.8 s wait outlasts the 0.75 s tweens, so the blocks are hidden only after they
		// finish falling.
		yield return new WaitForSeconds (0.8f);

		// Block Hide
		for( int i = 0; i < 5; i++ )
		{
			m_group1[ i ].SetActive( false );
		}

		// Move Down 3*3 Blocks
		Vector3 posMove = Vector3.zero;
		// Moves all four group 2 blocks down together.
		for( int i = 0; i < 4; i++ )
		{
			posMove = m_group2[ i ].transform.localPosition;
			// Each block moves down 67 units with a bounce ease. For example, (31, 99) lands at
			// (31, 32).
			posMove.y -= 67f;

			LeanTween.moveLocal( m_group2[ i ], posMove, 0.25f ).setEase(LeanTweenType.easeOutBounce);
		}

		yield return new WaitForSeconds (0.8f);

		// Move RockBlocks 1 By 1
		m_group3[ 0 ].SetActive( true );
		m_group3[ 1 ].SetActive( true );

		// First Block
		posMove = m_group3[ 0 ].transform.localPosition;
		// Only y is set, so group3[0] keeps x = 31 and drops from 700 to 99. group3[1], at x =
		// -109, drops to 29 after 0.1 s.
		posMove.y = 99f;
		LeanTween.moveLocal( m_group3[ 0 ], posMove, 0.25f ).setEase(LeanTweenType.easeOutBounce);

		yield return new WaitForSeconds (0.1f);

		// Second Block
		posMove = m_group3[ 1 ].transform.localPosition;
		posMove.y = 29f;
		LeanTween.moveLocal( m_group3[ 1 ], posMove, 0.25f ).setEase(LeanTweenType.easeOutBounce);

		// Wait for a While
		yield return new WaitForSeconds (3f);

		// Replay
		Replay_Quake();
	}

	/// <summary>
	/// Restores the quake grid. The five group 1 blocks return to their starting cells and are
	/// reactivated. The four group 2 blocks move back up by their 67-unit shift. The two group 3
	/// blocks go back to y = 700 and are hidden again.
	/// </summary>
	void Replay_Quake()
	{
		// Block Move and Show
		int nGroup1Count = 0;
		int nGroup2Count = 0;
		Vector3 pos = Vector3.zero;
		pos.x = -109f; pos.y = 99f;
		// The counters advance as each block is placed. By the loop below, nGroup1Count is 5 and
		// every group 2 index from 0 to 3 has been set.
		m_group1[ nGroup1Count++ ].transform.localPosition = pos;

		pos.x = -39f; pos.y = 99f;
		m_group1[ nGroup1Count++ ].transform.localPosition = pos;

		pos.x = -109f; pos.y = 29f;
		m_group1[ nGroup1Count++ ].transform.localPosition = pos;

		pos.x = 31f; pos.y = 99f;
		m_group2[ nGroup2Count++ ].transform.localPosition = pos;

		pos.x = 101f; pos.y = 99f;
		m_group2[ nGroup2Count++ ].transform.localPosition = pos;

		pos.x = -109f; pos.y = 29f;
		m_group1[ nGroup1Count ].transform.localPosition = pos;

		pos.x = 31f; pos.y = 29f;
		m_group2[ nGroup2Count++ ].transform.localPosition = pos;

		pos.x = 101f; pos.y = 29f;
		m_group2[ nGroup2Count++ ].transform.localPosition = pos;

		pos.x = 31f; pos.y = -41f;
		// After this and the next line, group 1 indices 3 and 4 are back at (31, -41) and (101,
		// -41).
		m_group1[ nGroup1Count++ ].transform.localPosition = pos;

		pos.x = 101f; pos.y = -41f;
		m_group1[ nGroup1Count++ ].transform.localPosition = pos;

		pos.x = 31f; pos.y = 700f;
		m_group3[ 0 ].transform.localPosition = pos;

		pos.x = -109f; pos.y = 700f;
		m_group3[ 1 ].transform.localPosition = pos;

		// Group 2 is not reactivated because the animation only moves it and never hides it.
		for( int i = 0; i < nGroup1Count; i++ )
		{
			m_group1[ i ].SetActive( true );
		}

		m_group3[ 0 ].SetActive( false );
		m_group3[ 1 ].SetActive( false );

		StartCoroutine( CoShowAnimation_Quake() );
	}

	/// <summary>
	/// Sets the label text immediately, then pulses its scale. The tween's target is the scale read
	/// before the change, so the label is meant to settle at the size it had.
	/// </summary>
	public IEnumerator CoTweenCountLabel( GameObject obj, string strChangeText )
	{
		// The scale is read before the text changes, so each countdown step pulses around the same
		// base size.
		Vector3 vecCurScale = obj.transform.localScale;
		obj.GetComponent< UILabel >().text = strChangeText;
		LeanTween.scale( obj.gameObject, vecCurScale, 0.5f).setEase(LeanTweenType.punch);

		// This wait only delays the end of this coroutine. Callers that start it without yielding
		// are not held up.
		yield return new WaitForSeconds (0.7f);
	}
}
