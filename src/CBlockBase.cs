/*
 * Two Unity components for a block-matching board. CGoodJobMessage copies text and colours into a
 * UILabel and turns a count into a praise word. CBlockBase handles one block on the board. A press
 * followed by a short move starts a timed drag, which is tracked through the CBoardManager.THIS
 * singleton and costs a move from CGameManager.THIS. Releasing the press or running out of time
 * ends the drag and asks the board to destroy connected blocks and apply gravity. The removal
 * paths (remove, dump with a falling tween, fast destroy) each check and set m_bOnDestroying
 * first, so a block goes through them at most once, and all effects are spawned from the pooled
 * "Effect" pool.
 */
using PathologicalGames;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each setter looks up the UILabel again instead of using m_lbThis, so a setter called before
/// Start still reaches the label.
/// </summary>
public class CGoodJobMessage : MonoBehaviour {
	private string m_strMessage;
	private UILabel m_lbThis;
	private Color m_crlGradientTop;
	private Color m_crlGradientBottom;
	private Color m_crlOutline;

	void Start () {
		m_lbThis = gameObject.GetComponent<UILabel>();
	}

	public string Message {
		get { return m_strMessage; }
		set { 
			m_strMessage = value;
			gameObject.GetComponent<UILabel>().text = m_strMessage;
		}
	}

	public Color Gradient_Top {
		get { return m_crlGradientTop; }
		set { 
			m_crlGradientTop = value;
			gameObject.GetComponent<UILabel>().gradientTop = m_crlGradientTop;
		}
	}

	public Color Gradient_Bottom {
		get { return m_crlGradientBottom; }
		set { 
			m_crlGradientBottom = value;
			gameObject.GetComponent<UILabel>().gradientBottom = m_crlGradientBottom;
		}
	}

	public Color Color_Outline {
		get { return m_crlOutline; }
		set { 
			m_crlOutline = value;
			gameObject.GetComponent<UILabel>().effectColor = m_crlOutline;
		}
	}

	/// <summary>
	/// A count of 10 fails the check below 9 and passes the one below 11, so it shows "Very Good!".
	/// Counts of 11 and above show "Amazing!". Zero and negative counts clear the text.
	/// </summary>
	public void ShowMessage(int iCount) {
		//5~6: NICE! 7,8: GOOD! 9,10: VERY GOOD! 11~::AMAZING!
		if(iCount < 5) {
			Message = string.Empty;
		}
		else if(iCount >= 5 && iCount < 7) {
			Message = "Nice!";
		}
		else if(iCount >= 7 && iCount < 9) {
			Message = "Good!";
		}
		else if(iCount >= 9 && iCount < 11) {
			Message = "Very Good!";
		}
		else if(iCount >= 11) {
			Message = "Amazing!";
		}
	}
}

public class CBlockBase : MonoBehaviour {

	/// <summary>
	/// Holds the grid data this component reads: column, row, colour, type, item and destroy flag.
	/// Most methods use it without a null check, so it must be assigned before input or removal
	/// reaches this block.
	/// </summary>
	public	CBlockPiece m_CBlockPiece;
	private Transform m_fxHit;
	private Transform m_fxHighlight;
	private bool m_bIsMousePressed;
	private bool m_bIsOnDragging;
	/// <summary>
	/// Set when a drag is refused or ended, so later drag events in the same press cannot start
	/// another drag. OnMouseUp clears it.
	/// </summary>
	private bool m_bIsOnDraggingStopped;
	/// <summary>
	/// Shared by CoReqFlinch and CoReqFlinchX. While either one is running, a new call to either
	/// exits at once.
	/// </summary>
	private bool m_bOnFlinch;
	private bool m_bOnFlinchDragBlock;
	/// <summary>
	/// The press position in board-local coordinates. OnMouseDrag measures the drag threshold
	/// against it.
	/// </summary>
	private Vector3 m_posMouseDown;
	private float m_fTimeMousePressed;
	private tk2dUIItem m_UIItem;

	/// <summary>
	/// OnDisable removes the handler added here, so repeated enable and disable cycles never stack
	/// click handlers.
	/// </summary>
	void OnEnable () {
		m_UIItem = GetComponent<tk2dUIItem>();
		if(m_UIItem) {
			m_UIItem.OnClick += OnBlockClick;
		}
		m_posMouseDown = Vector3.zero;
	}

	void OnDisable () {
		if(m_UIItem) {
			m_UIItem.OnClick -= OnBlockClick;
		}
	}

	void OnMouseDown () {
		m_bIsMousePressed = true;
		m_fTimeMousePressed = Time.realtimeSinceStartup;
		m_posMouseDown = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// The pointer is converted into the board's local space, because drag positions are
		// applied as localPosition on board children.
		m_posMouseDown = CBoardManager.THIS.m_LevelBoard.transform.InverseTransformPoint(m_posMouseDown);
		m_posMouseDown.z = CBoardManager.THIS.m_LevelBoard.transform.position.z;

		// Only coloured stone blocks (colour above 0) ask the board to mark their colour as
		// selected. OnMouseUp clears that mark.
		if(m_CBlockPiece != null && m_CBlockPiece.BlockType == CBlockPiece.eBlockType.eStone && 0 < m_CBlockPiece.m_iBlockColor) {
			CBoardManager.THIS.SetBlockSelected(true, m_CBlockPiece.m_iBlockColor);
		}
	}

	private void OnMouseUp () {
		if(m_CBlockPiece != null && 0 < m_CBlockPiece.m_iBlockColor) {
			if(m_CBlockPiece.BlockType == CBlockPiece.eBlockType.eStone) {
				CBoardManager.THIS.SetBlockSelected(false, m_CBlockPiece.m_iBlockColor);
			}
		}

		// Releasing the pointer ends any active drag. The two flags are then reset so the next
		// press starts fresh.
		if(m_bIsOnDragging) {
			StopDragging();
		}
		m_bIsMousePressed = false;
		m_bIsOnDraggingStopped = false;
	}

	private void OnMouseEnter() {
	}

	/// <summary>
	/// Runs in one of two modes. During a drag it follows the pointer and enforces the time limit.
	/// Before a drag it waits for the pointer to move far enough to start one.
	/// </summary>
	private void OnMouseDrag() {
		if(m_bIsOnDragging) {
			if(m_bIsMousePressed) {		
				float now = Time.realtimeSinceStartup;
				
				// Example: with a start time of 10.0 and a duration of 5, the first drag event
				// after 15.0 ends the drag.
				if(now > CBoardManager.THIS.m_timeDraggingBlockStart + CBoardManager.THIS.m_fDraggingBlockDuration) {
					StopDragging();
					return;
				}
				
				Vector3 posMouse;
				posMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				
				posMouse = CBoardManager.THIS.m_LevelBoard.transform.InverseTransformPoint(posMouse);
				posMouse.z = CBoardManager.THIS.m_LevelBoard.transform.position.z;
				
				// The countdown is requested once, in the last 1.5 seconds of the drag (after 13.5
				// in the example above), and only if the finger tool exists and the countdown is
				// not already showing.
				if(false == CBoardManager.THIS.ShowDragLeftTimeProgress && null != CBoardManager.THIS.m_CToolMoveFinger && now > CBoardManager.THIS.m_timeDraggingBlockStart + CBoardManager.THIS.m_fDraggingBlockDuration - 1.5f) {
					CBoardManager.THIS.ReqShowDragLeftTimeProgress(posMouse);
				}
				
				if(null != CBoardManager.THIS.m_OnDraggingBlockBase) {
					CBoardManager.THIS.m_OnDraggingBlockBase.transform.localPosition = posMouse;
					// Every drag event starts a new move request on the board. The flinch
					// coroutine it also starts exits early while an earlier one is still running.
					StartCoroutine(CBoardManager.THIS.CoReqMoveBlock(this, posMouse));
					
					StartCoroutine(CoReqFlinchXDragBlock());
				}
				
				if(CBoardManager.THIS.ShowDragLeftTimeProgress && null != CBoardManager.THIS.m_CToolMoveFinger) {
					// The finger tool is drawn 0.1 units above the pointer.
					posMouse.y += 0.1f;
					CBoardManager.THIS.m_CToolMoveFinger.transform.localPosition = posMouse;
				}
			}
		}
		else if (m_bIsMousePressed && ! m_bIsOnDraggingStopped) {
			Vector3 posMouse;
			posMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			posMouse = CBoardManager.THIS.m_LevelBoard.transform.InverseTransformPoint(posMouse);
			
			float movx = posMouse.x - m_posMouseDown.x;
			float movy = posMouse.y - m_posMouseDown.y;
			
			// A drag starts only while input is unlocked and the block's row lies between
			// ScreenRow_Bottom and ScreenRow_Top, both included.
			if(CBoardManager.THIS.IsInputLock == false
			   && m_CBlockPiece.m_iRow <= CBoardManager.THIS.ScreenRow_Top
			   && m_CBlockPiece.m_iRow >= CBoardManager.THIS.ScreenRow_Bottom
			   ) {
				// The drag starts once either axis moves more than 0.05 board units. For example,
				// a move of 0.03 on x and 0.06 on y is enough.
				if(0.05f < Mathf.Abs(movx) || 0.05f < Mathf.Abs(movy)) {
					posMouse.z = CBoardManager.THIS.m_LevelBoard.transform.position.z;
					StartDraggingBlock(posMouse);
				}
			}
		}
	}

	/// <summary>
	/// Scales the block twice, each time to 0.05 over 0.22 s, then sets the scale back to 1. The
	/// whole shake takes about 0.47 s. The null != this checks use Unity's destroyed-object
	/// comparison, so a block destroyed during a wait has its transform left alone.
	/// </summary>
	public IEnumerator CoReqFlinchX() {
		if(m_bOnFlinch) {
			yield break;
		}
		m_bOnFlinch = true;
		
		LeanTween.scale (gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.22f).setEase(LeanTweenType.linear);
		yield return new WaitForSeconds(0.25f);
		if(null != this) {
			LeanTween.scale (gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.22f).setEase(LeanTweenType.linear);
			yield return new WaitForSeconds(0.22f);
		}
		
		if(null != this) {
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		m_bOnFlinch = false;
	}

	/// <summary>
	/// A shorter single pulse to 0.115 over 0.175 s. It shares m_bOnFlinch with CoReqFlinchX.
	/// </summary>
	public IEnumerator CoReqFlinch() {
		if(m_bOnFlinch) {
			yield break;
		}
		m_bOnFlinch = true;
		
		LeanTween.scale (gameObject, new Vector3(0.115f, 0.115f, 0.115f), 0.175f).setEase(LeanTweenType.linear);
		yield return new WaitForSeconds(0.175f);
		
		// A block that survives the hit (ice, a level left) comes back to its size.
		if(null != this) {
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		m_bOnFlinch = false;
	}

	/// <summary>
	/// Pulses the shared drag sprite's x scale to 0.075 over 0.2 s. This runs only while this block
	/// is dragging and the shared sprite is active, and it has its own guard flag. Afterwards it
	/// resets this block's own scale.
	/// </summary>
	private IEnumerator CoReqFlinchXDragBlock() {
		if(m_bIsOnDragging == false) {
			yield break;
		}
		
		if(null == CBoardManager.THIS.m_OnDraggingBlockBase ||
		   !CBoardManager.THIS.m_OnDraggingBlockBase.gameObject.activeSelf) {
			yield break;
		}
		
		if(m_bOnFlinchDragBlock) {
			yield break;
		}
		m_bOnFlinchDragBlock = true;
		LeanTween.scaleX (CBoardManager.THIS.m_OnDraggingBlockBase.gameObject, 0.075f, 0.2f).setEase(LeanTweenType.linear);
		yield return new WaitForSeconds(0.2f);
		
		transform.localScale = new Vector3(1f, 1f, 1f);
		m_bOnFlinchDragBlock = false;
	}

	/// <summary>
	/// Starts a drag from code. It behaves as a press and then drags at the block's own position,
	/// without the 0.05 threshold, input-lock check or row check in OnMouseDrag.
	/// </summary>
	public void StartDragging() {
		OnMouseDown();
		StartDraggingBlock(transform.localPosition);
	}

	private void StartDraggingBlock(Vector3 pos) {
		// A drag is refused for blocks that can't move, frozen or polluted blocks, or when no
		// moves are left. A refused drag plays the failure sound and a shake once for the press,
		// and uses no move.
		if(m_CBlockPiece.IsMoveable == false
		   || 0 < m_CBlockPiece.m_iFrozenLevel
		   || 0 < m_CBlockPiece.m_iPollutionLevel
		   || 0 >= CGameManager.THIS.LeftMoves) {
			CBoardManager.THIS.PlaySound_CantGoldFinger();
			StartCoroutine(CoReqFlinchX());
			m_bIsOnDraggingStopped = true;
			return;
		}
		// An accepted drag uses one move right away. The board records this block and the start
		// time, and OnMouseDrag later uses that time for its limit.
		CGameManager.THIS.LeftMoves--;
		CBoardManager.THIS.m_DraggingBlockStart = this;
		CBoardManager.THIS.IsOnDraggingBlock = true;
		CBoardManager.THIS.m_timeDraggingBlockStart = Time.realtimeSinceStartup;
		m_bIsOnDragging = true;
		GetComponent<tk2dSprite>().color = CBoardManager.THIS.m_ColorOnDrag;
		
		if(null != CBoardManager.THIS.m_OnDraggingBlockBase) {
			CBoardManager.THIS.m_OnDraggingBlockBase.transform.localPosition = transform.localPosition;
			CBoardManager.THIS.m_OnDraggingBlockBase.gameObject.SetActive(true);
			
			// The drag sprite shows the item sprite when the block has an item id above 0, an item
			// sprite name longer than 2 characters and a colour. Otherwise stones use their
			// selected sprite and other blocks use their normal sprite.
			if(0 < (int)m_CBlockPiece.m_eItemId && 2 < m_CBlockPiece.m_strItemSpriteName.Length && 0 < m_CBlockPiece.m_iBlockColor) {
				CBoardManager.THIS.m_OnDraggingBlockBase.SetSprite(m_CBlockPiece.m_strItemSpriteName);
			}
			else {
				if(m_CBlockPiece.BlockType == CBlockPiece.eBlockType.eStone) {
					CBoardManager.THIS.m_OnDraggingBlockBase.SetSprite(m_CBlockPiece.m_strSelectedSpriteName);
				}
				else {
					CBoardManager.THIS.m_OnDraggingBlockBase.SetSprite(m_CBlockPiece.m_strSpriteName);
				}
			}
			
			// The sprite slides over 0.065 s to pos. That is the pointer position when called from
			// OnMouseDrag, or the block's own position when called from StartDragging.
			LeanTween.moveLocal (CBoardManager.THIS.m_OnDraggingBlockBase.gameObject, pos, 0.065f).setEase(LeanTweenType.easeOutQuad);
			
			StartCoroutine(CoReqFlinchXDragBlock());
		}
	}

	/// <summary>
	/// Does its work only during a drag, but always clears m_bIsOnDragging. The board's drag state
	/// is cleared before the destroy request.
	/// </summary>
	public void StopDragging() {
		if(m_bIsOnDragging) {
			CBoardManager.THIS.ShowDragLeftTimeProgress = false;
			
			GetComponent<tk2dSprite>().color = CBoardManager.THIS.m_ColorNormal;
			if(null != CBoardManager.THIS.m_OnDraggingBlockBase && CBoardManager.THIS.m_OnDraggingBlockBase.gameObject.activeSelf) {
				CBoardManager.THIS.m_OnDraggingBlockBase.gameObject.SetActive(false);
			}
			
			m_bIsOnDraggingStopped = true;
			CBoardManager.THIS.m_DraggingBlockStart = null;
			CBoardManager.THIS.IsOnDraggingBlock = false;
			CBoardManager.THIS.SetBlockSelected(false, m_CBlockPiece.m_iBlockColor);

			// If the cell does not need to move down, connected blocks are destroyed now.
			// Otherwise the destroy is queued for after the fall. Both paths count one move work
			// request, and gravity is requested afterwards.
			if (!CBoardManager.THIS.NeedMoveDownBlock(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow))
			{
				CBoardManager.THIS.m_iReqMovesWork++;
				CBoardManager.THIS.ReqDestroyConnectedBlocks(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow, true);
			}
			else
			{
				CBoardManager.THIS.m_iReqMovesWork++;
				CBoardManager.THIS.AddReqDestroyConnectedBlock(m_CBlockPiece);
			}
			CBoardManager.THIS.m_bOnReqMoveBlock = false;
			CBoardManager.THIS.ReqGravityWork(true, 0);
		}
		m_bIsOnDragging = false;
	}
	
	/// <summary>
	/// Clicks are ignored while input is locked or while this block is being destroyed.
	/// </summary>
	public void OnBlockClick() {
		if(CBoardManager.THIS.IsInputLock == false && !m_CBlockPiece.m_bOnDestroying) {
			CBoardManager.THIS.OnBlockClicked(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow);
		}
	}

	/// <summary>
	/// Unlike OnBlockClick, this does not check the input lock.
	/// </summary>
	public void OnDrillClick() {
		if(!m_CBlockPiece.m_bOnDestroying) {
			CBoardManager.THIS.OnDrillClicked(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow);
		}
	}

	/// <summary>
	/// Maps the five colours to indexes 0 to 4 in the board's m_fxHit array, which must hold at
	/// least five entries. Any other colour uses index 0.
	/// </summary>
	public void ReqShowDestroyEffect() {
		int idx = 0;
		switch(m_CBlockPiece.m_iBlockColor) {
		case (int)CBlockPiece.eBlockColor.eBlue: 	idx = 0; 	break;
		case (int)CBlockPiece.eBlockColor.eRed: 	idx = 1; 	break;
		case (int)CBlockPiece.eBlockColor.eMagenta: idx = 2; 	break;
		case (int)CBlockPiece.eBlockColor.eYellow: 	idx = 3; 	break;
		case (int)CBlockPiece.eBlockColor.eGreen: 	idx = 4; 	break;
		}
		
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[idx], pos, rot);
	}

	/// <summary>
	/// Removes the block at once with no animation. The board marks the cell destroyed before the
	/// GameObject is destroyed.
	/// </summary>
	public void ReqRemoveBlock() {
		if (null == m_CBlockPiece || m_CBlockPiece.m_bOnDestroying) {
			return;
		}
		m_CBlockPiece.m_bOnDestroying = true;

		switch(m_CBlockPiece.m_eItemId) {
		case CBoardManager.eItemId.eTreasure:
			CBoardManager.THIS.LeftTreasureCount--;
			break;
		}

		CBoardManager.THIS.SetBlockDestroyed(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow);
		Destroy (gameObject);
	}

	/// <summary>
	/// Sets the destroy flag before starting the coroutine, so a second call made before the
	/// coroutine runs returns early.
	/// </summary>
	public void ReqDumpBlock(bool bForce = false, bool bShow = true) {
		if (m_CBlockPiece.m_bOnDestroying) {
			return;
		}
		m_CBlockPiece.m_bOnDestroying = true;

		StartCoroutine(CoDumpBlockSprite(bForce, bShow));
	}

	private IEnumerator CoDumpBlockSprite(bool bForce = false, bool bShow = true) {
		if (null == m_CBlockPiece) {
			yield break;
		}
		
		m_CBlockPiece.m_bOnDestroying = true;

		// Each treasure-set type lowers its own remaining counter and removes the piece from the
		// board's shared treasure-set list if it is there.
		switch (m_CBlockPiece.BlockType){
		case CBlockPiece.eBlockType.eTreasureSet2_1:
			CBoardManager.THIS.LeftTreasureSetCount_21--;
			if(CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet2_2:
			CBoardManager.THIS.LeftTreasureSetCount_22--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet2_3:
			CBoardManager.THIS.LeftTreasureSetCount_23--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet2_4:
			CBoardManager.THIS.LeftTreasureSetCount_24--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet4_1:
			CBoardManager.THIS.LeftTreasureSetCount_41--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet4_2:
			CBoardManager.THIS.LeftTreasureSetCount_42--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet4_3:
			CBoardManager.THIS.LeftTreasureSetCount_43--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		case CBlockPiece.eBlockType.eTreasureSet4_4:
			CBoardManager.THIS.LeftTreasureSetCount_44--;
			if (CBoardManager.THIS.m_lstTreasureSet.Contains(m_CBlockPiece))
			{
				CBoardManager.THIS.m_lstTreasureSet.Remove(m_CBlockPiece);
			}
			break;
		}

		switch(m_CBlockPiece.m_eItemId) {
		case CBoardManager.eItemId.eTreasure:
			CBoardManager.THIS.LeftTreasureCount--;
			break;
		}
		// Fog and item blocks are not added to the dump count.
		if(m_CBlockPiece.BlockType != CBlockPiece.eBlockType.eFog &&
		   m_CBlockPiece.BlockType != CBlockPiece.eBlockType.eItem) {
			CBoardManager.THIS.m_iBlockCount_Dump++;
		}
		
		CBoardManager.THIS.SetBlockDestroyed(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow);
		
		// The block falls along a four-point path over 0.75 s and ends 3 units lower. With m_iCols
		// 8, column 3 is on the left half (3 < 4) and drifts right; column 4 drifts left.
		if(bShow) {
			Vector3 curPos = transform.localPosition;
			Vector3 posTarget = curPos;
			
			float fTargetX1 = UnityEngine.Random.Range(0.1f, 0.2f);
			float fTargetX2 = UnityEngine.Random.Range(0.2f, 0.3f);
			float fTargetX3 = UnityEngine.Random.Range(0.4f, 0.5f);
			
			bool bLeft = (CBoardManager.THIS.m_iCols * 0.5f) > m_CBlockPiece.m_iCol ? true : false;
			
			// Force flips the drift and makes it 1.2 times wider. For example, a final offset of
			// 0.45 becomes -0.54, so a left-half block drifts left.
			if(bForce) {
				fTargetX1 *= -1.2f;
				fTargetX2 *= -1.2f;
				fTargetX3 *= -1.2f;
			}			
			if(bLeft) {
				posTarget.x += fTargetX3;
			}
			else {
				posTarget.x -= fTargetX3;
			}
			posTarget.y -= 3f;
			posTarget.z = 1f;
			
			if(bLeft) {
				LeanTween.moveLocal(gameObject, new Vector3[]{curPos
					, new Vector3(curPos.x + fTargetX1, curPos.y - 0.1f, curPos.z)
					, new Vector3(curPos.x + fTargetX2, curPos.y - 0.2f, curPos.z)
					, new Vector3(posTarget.x, posTarget.y, curPos.z)}, 0.75f).setEase(LeanTweenType.animationCurve);
			}
			else {
				LeanTween.moveLocal(gameObject, new Vector3[]{curPos
					, new Vector3(curPos.x - fTargetX1, curPos.y - 0.1f, curPos.z)
					, new Vector3(curPos.x - fTargetX2, curPos.y - 0.2f, curPos.z)
					, new Vector3(posTarget.x, posTarget.y, posTarget.z)}, 0.75f).setEase(LeanTweenType.animationCurve);
			}
			
			// The object is destroyed after 1 s, once the 0.75 s tween has finished.
			Destroy (gameObject, 1f);
			
			yield break;
		}
		else {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Like ReqRemoveBlock, but it uses the board's fast destroy call and plays the colour hit
	/// effect before destroying at once.
	/// </summary>
	public void ReqDestroyBlock_Fast() {
		if(m_CBlockPiece.m_bOnDestroying) {
			return;
		}
		m_CBlockPiece.m_bOnDestroying = true;
		
		CBoardManager.THIS.SetBlockDestroyed_Fast(m_CBlockPiece.m_iCol, m_CBlockPiece.m_iRow);
		
		int idx = 0;
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		switch(m_CBlockPiece.m_iBlockColor) {
		case (int)CBlockPiece.eBlockColor.eBlue: 	idx = 0; 	break;
		case (int)CBlockPiece.eBlockColor.eRed: 	idx = 1; 	break;
		case (int)CBlockPiece.eBlockColor.eMagenta: idx = 2; 	break;
		case (int)CBlockPiece.eBlockColor.eYellow: 	idx = 3; 	break;
		case (int)CBlockPiece.eBlockColor.eGreen: 	idx = 4; 	break;
		}
		
		// show effect
		PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[idx], pos, rot);
		
		Destroy (gameObject);
	}

	/// <summary>
	/// Clears any highlight first. A stone with no colour shows no effect. Iron and spider blocks
	/// also play a sound. Block types not listed here show nothing.
	/// </summary>
	public void ReqShowHitEffect() {
		Vector3 pos = transform.position;
		
		ShowHighlight(false);
		
		switch(m_CBlockPiece.BlockType) {
		case CBlockPiece.eBlockType.eStone:
			switch(m_CBlockPiece.m_iBlockColor) {
			case (int)CBlockPiece.eBlockColor.eNone: 	return;
			case (int)CBlockPiece.eBlockColor.eBlue: 	PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[0], pos, Quaternion.identity); 	break;
			case (int)CBlockPiece.eBlockColor.eRed: 	PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[1], pos, Quaternion.identity); 	break;
			case (int)CBlockPiece.eBlockColor.eMagenta: PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[2], pos, Quaternion.identity); 	break;
			case (int)CBlockPiece.eBlockColor.eYellow: 	PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[3], pos, Quaternion.identity); 	break;
			case (int)CBlockPiece.eBlockColor.eGreen: 	PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHit[4], pos, Quaternion.identity); 	break;
			}
			break;
			
		case CBlockPiece.eBlockType.eIron:
		case CBlockPiece.eBlockType.eSpider:
			CBoardManager.THIS.PlaySound_IronBlockHit();
			PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHitIron, pos, Quaternion.identity);
			break;
			
		case CBlockPiece.eBlockType.eFog:
			PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHitFog, pos, Quaternion.identity);
			break;
			
		case CBlockPiece.eBlockType.eDecoration:
			PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHitObstacle, pos, Quaternion.identity);
			break;
		}
	}

	/// <summary>
	/// A failed match shakes the block, unless the block is already being destroyed.
	/// </summary>
	public void NotMatched() {
		if(m_CBlockPiece.m_bOnDestroying) {
			return;
		}
		ShowEffectNotMatched();
	}

	public void ReqShowEffectSkill_2() {
		StartCoroutine(ShowEffectSkill_2());
	}

	/// <summary>
	/// Only waits 0.25 s and has no visible effect.
	/// </summary>
	private IEnumerator ShowEffectSkill_2() {
		yield return new WaitForSeconds(0.25f);
	}

	/// <summary>
	/// Keeps the spawned highlight in m_fxHighlight. Hiding deactivates that pooled instance and
	/// forgets it.
	/// </summary>
	public void ShowHighlight(bool bShow = true) {
		if(bShow) {
			Vector3 pos;
			
			pos = transform.position;
			
			m_fxHighlight = PoolManager.Pools["Effect"].Spawn(CBoardManager.THIS.m_fxHighlight[0]
			                                                                           , pos
			                                                                           	, Quaternion.identity
			                                                                           	);
		}
		else if(m_fxHighlight != null) {
			m_fxHighlight.gameObject.SetActive(false);
			m_fxHighlight = null;
		}
	}

	private void ShowEffectNotMatched() {
		StartCoroutine(CoReqFlinchX());
	}
}
