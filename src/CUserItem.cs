/// <summary>
/// One item in the bag: a tool by id and rank, at its inventory index.
/// </summary>
public class CUserItem
{
	public int itemIndex;
	public int itemId;
	public int itemRank;
	public int inUse;
	public int identified;
}
