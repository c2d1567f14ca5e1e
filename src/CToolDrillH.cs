/*
 * A drill that sweeps horizontally across the board and breaks each breakable block it touches. It
 * stops when its block budget is spent or it passes x = 0.6. OnTriggerEnter2D records each block
 * once by UID, tallies it by colour 1 to 5 and sends it OnDrillClick. CoMoveDrillH advances the
 * drill step by step, slowing and shaking the camera once per hit, then awards score and energy at
 * the given grid cell. Finally it resets the camera, decrements the board's tool-mode counter,
 * requests gravity and deactivates itself; BlockCount should be set before each run since the
 * coroutine only decrements it.
 */
using UnityEngine;
using System.Collections;
using Constants;
using System.Collections.Generic;

public class CToolDrillH : MonoBehaviour
{
	/// <summary>
	/// Remaining number of blocks the drill may break; each new hit decrements it and the move loop
	/// stops at zero.
	/// </summary>
	private int m_iBlockCount = 16;
	
	/// <summary>
	/// Hits not yet answered by a slowed step: each hit adds one and each movement step consumes
	/// one.
	/// </summary>
	int m_iOnTriggerEnter;
	
	/// <summary>
	/// UIDs already hit in this run, so a block that re-enters the trigger is never counted twice.
	/// </summary>
	List<int> m_lstBlockUId;

	public int BlockCount { set { m_iBlockCount = value; } }
	
	/// <summary>
	/// Blocks destroyed this run. Each one adds to this total even when its colour falls outside 1
	/// to 5, while the colour fields below count only colours 1 to 5.
	/// </summary>
	int m_iDestroyCount;
	int m_iColor1;
	int m_iColor2;
	int m_iColor3;
	int m_iColor4;
	int m_iColor5;
	
	void Awake()
	{
		m_lstBlockUId = new List<int>();
	}

	/// <summary>
	/// Clears pending hit steps on each activation; the coroutine ends by deactivating the object,
	/// so every new run starts from zero.
	/// </summary>
	void OnEnable()
	{
		m_iOnTriggerEnter = 0;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Debug.Log("CToolDrillV : OnTriggerEnter");

		if(other.gameObject.CompareTag("BlockPiece"))
		{
			CBlockBase blockBase = other.gameObject.GetComponent<CBlockBase>();

			if(null != blockBase && blockBase.m_CBlockPiece != null)
			{
				// Skips blocks already hit this run, blocks already being destroyed, and
				// unbreakable blocks.
				if(false == m_lstBlockUId.Contains(blockBase.m_CBlockPiece.m_iBlock_UID))
				{
					if(false == blockBase.m_CBlockPiece.m_bOnDestroying)
					{
						if(true == blockBase.m_CBlockPiece.IsBreakable)
						{
							m_lstBlockUId.Add(blockBase.m_CBlockPiece.m_iBlock_UID);

							m_iOnTriggerEnter++;
							m_iBlockCount--;

							// The budget is decremented before this check. Example: with a budget
							// of 1, the first hit leaves 0 and is destroyed, while a second hit in
							// the same frame leaves -1 and is recorded but not destroyed.
							if(0 <= m_iBlockCount)
							{
								switch(blockBase.m_CBlockPiece.m_iBlockColor)
								{
								case 1: m_iColor1 ++; break;
								case 2: m_iColor2 ++; break;
								case 3: m_iColor3 ++; break;
								case 4: m_iColor4 ++; break;
								case 5: m_iColor5 ++; break;
								}

								m_iDestroyCount++;

								// SendMessage calls OnDrillClick on every component of the block
								// that defines it.
								other.gameObject.SendMessage("OnDrillClick");
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets the per-run tallies, then moves the drill in at most 36 steps before paying out the
	/// results.
	/// </summary>
	public IEnumerator CoMoveDrillH(int iCol, int iRow)
	{
		m_lstBlockUId.Clear();
		m_iDestroyCount = 0;
		m_iColor1 = 0;
		m_iColor2 = 0;
		m_iColor3 = 0;
		m_iColor4 = 0;
		m_iColor5 = 0;
		
		// These are absolute world x values passed to moveX: the drill starts at -0.6 and stops
		// once past 0.6.
		float fPos = -0.6f;
		float fTarget = 0.6f;
		
		float fWaitMore = 0.1f;
		
		for(int i = 0; i < 36; i++)
		{
			// A budget already at zero ends the run before any movement.
			if(0 >= m_iBlockCount)
			{
				break;
			}

			float fMove = 0.12f;
			float fTime = 0.04f;
			
			// Each pending hit turns one step into a slowed move of 0.09 to 0.12 units over 0.04
			// to 0.07 s, with a small camera shake. Without a pending hit the drill moves 0.12
			// units in 0.04 s.
			if(0 < m_iOnTriggerEnter)
			{
				m_iOnTriggerEnter--;

				fMove = Random.Range(0.12f * 0.75f, 0.12f);
				fTime = Random.Range(0.04f, 0.07f);

				fPos += fMove;
				LeanTween.moveX(this.gameObject, fPos, fTime).setEase(LeanTweenType.easeOutQuart);
				LeanTween.moveX(CBoardManager.THIS.m_camMain, 0.002f, 0.1f).setEase(LeanTweenType.easeShake);
			}
			else
			{
				fPos += fMove;
				LeanTween.moveX(this.gameObject, fPos, fTime).setEase(LeanTweenType.linear);
			}

			if(0 >= m_iBlockCount)
			{
				break;
			}

			// Example: with no hits each step adds 0.12, so the drill passes x = 0.6 after about
			// ten steps.
			if(fPos > fTarget)
			{
				break;
			}
			
			yield return new WaitForSeconds(fTime);
		}

		if(0 < m_iDestroyCount)
		{
			// Score is shown at the grid cell passed in; the same point is then converted from the
			// level board's local space to world space for the energy requests.
			Vector3 pos = CBoardManager.THIS.GetGridPos(iCol, iRow);

			CGameManager.THIS.GetScorePoint(pos, m_iDestroyCount);

			pos = CBoardManager.THIS.m_LevelBoard.transform.TransformPoint(pos);

			// One energy request goes out per colour with at least one destroyed block, carrying
			// that colour's count.
			if(0 < m_iColor1)
			{
				CGameManager.THIS.ReqGetEnergy(pos, m_iColor1, 1);
			}
			if(0 < m_iColor2)
			{
				CGameManager.THIS.ReqGetEnergy(pos, m_iColor2, 2);
			}
			if(0 < m_iColor3)
			{
				CGameManager.THIS.ReqGetEnergy(pos, m_iColor3, 3);
			}
			if(0 < m_iColor4)
			{
				CGameManager.THIS.ReqGetEnergy(pos, m_iColor4, 4);
			}
			if(0 < m_iColor5)
			{
				CGameManager.THIS.ReqGetEnergy(pos, m_iColor5, 5);
			}
		}

		if(0 < fWaitMore)
			yield return new WaitForSeconds(fWaitMore);

		// Returns the camera to its reset position after any shakes, releases this tool's share of
		// the board's tool-mode counter, and requests gravity work.
		CBoardManager.THIS.m_camMain.transform.position = new Vector3(0f, 0f, -1f);
		CBoardManager.THIS.m_iIsOnToolMode--;
		CBoardManager.THIS.ReqGravityWork(true);
		// Deactivation means the next SetActive(true) runs OnEnable again.
		this.gameObject.SetActive(false);
	}
}
