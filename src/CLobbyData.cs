using System.Collections.Generic;

/// <summary>
/// A lobby tower as read from its "gpt_lobbyNNN" text asset: the floors from the bottom up, each
/// with its level doors, pots and chest, and the ladder that leads to the floor above.
/// </summary>
public class CLobbyData
{
	/// <summary>
	/// Mini-map slots: the levels plus the start slot 0.
	/// </summary>
	public int levelCount;
	public List<CFloor> floors;

	public class CFloor
	{
		public int floorNo;
		public float posY;
		public float ladderX;
		public List<CDoor> levels;
		public List<CBonusInfo> pots;
		/// <summary>
		/// 0 = no chest on this floor.
		/// </summary>
		public int chestItemId;
		public float chestX;
	}

	public class CDoor
	{
		public int levelNo;
		public float x;
	}
}
