/// <summary>
/// A kind of block: blockType is a CBlockPiece.eBlockType, itemId a CBoardManager.eItemId, color 1-5
/// or 10 + n for a random colour among the first n.
/// </summary>
public class CBlockInfo
{
	public int blockId;
	public int blockType;
	public int color;
	public int blockLevel;
	public int frozenLevel;
	public int itemId;
}
