/*
 * Holds one friend's full profile: experience, names, picture, slot and score maps, costume parts,
 * heart and slot times, message blocking and lobby level. GetRank turns experience into a rank
 * using the shared rank table and caches the result. LeftHeartSeconds measures how much of one day
 * remains since heartT1 by the server clock.
 */
using System.Collections.Generic;

using UnityEngine;

public class CFriendInfoEx 
{
    public int exp = 0;
    public string name;
    public string id;
	public string firstName;
    public Sprite picture;

    // slots
    public Dictionary<int, CFriendSlotInfo> slotData;

    // Tool level board
    public int lastOpen = 0;
    public int lastComplete = 0;

    public Dictionary<int, int> Scores;
    
    // Character Info
    public int costumeHead = 0;
    public int costumeBody = 0;
    public int costumeBag = 0;

    // Heart Time
    public long heartT1 = 0;
    public long heartT2 = 0;

    // Slot Time
    public long slotT1 = 0;
    public long slotT2 = 0;
    public long slotT3 = 0;

    public bool messageBlocked = false;

    // Level Info
    public int iLobbyLevelNo = 1;

    public CFriendInfoEx()
    {
        // Both maps are created empty here, so callers can add entries without a null check.
        slotData = new Dictionary<int, CFriendSlotInfo>();
        Scores = new Dictionary<int, int>();
    }

    /// <summary>
    /// Cached rank, where 0 means not yet computed; after the first GetRank call, later changes to
    /// exp are not reflected.
    /// </summary>
    private int rank_calc = 0;
    public int GetRank()
    {
        if (rank_calc == 0)
        {
            rank_calc = 99; // 99랭크로 초기화
            // Walks the table in order and takes the first entry whose exp exceeds ours. With
            // thresholds 100, 300 and 600 and exp 250, the second entry's rank wins; exp of 600 or
            // more keeps 99.
            for (int i = 0; i < CUserInfo.Instance.m_UserRankData.rankInfo.Count; i++)
            {
                // 내 경험치와 랭크 데이터와 비교하여 내 경험치가 작으면 그 랭크, 랭크는 낮을수록 높은 랭크
                if (this.exp < CUserInfo.Instance.m_UserRankData.rankInfo[i].exp)
                {
                    rank_calc = CUserInfo.Instance.m_UserRankData.rankInfo[i].rank;
                    break;
                }
            }
        }
        return rank_calc;
    }

	public long LeftHeartSeconds() {
		// 86400 is one day in seconds, and the time difference is divided by 1000, so both times
		// are milliseconds. For example, 3,600,000 elapsed gives 86400 - 3600 = 82800.
		long ret = 86400 - ( ( CServerManager.Instance.m_ServerTime - this.heartT1) / 1000);
		// Once more than a full day has passed, the result is clamped to 0.
		if( ret < 0 ) ret = 0;
		return ret;
	}
}
