using System.Collections.Generic;

/// <summary>
/// One level as read from its "gpt_lNNN" text asset. grids and blocks hold one row of cells each,
/// the top row first; their values are the gridId and blockId of the cell (blockId 0: no block).
/// </summary>
public class CLevelData
{
	public int level;
	public int moves;
	/// <summary>
	/// Moves between two bat or quake visits; 0 = none in this level.
	/// </summary>
	public int bat;
	public int quake;
	public int itemId;
	public List<CMission> missions;
	public List<CGridInfo> gridInfo;
	public List<CBlockInfo> blockInfo;
	public List<List<int>> grids;
	public List<List<int>> blocks;
}
