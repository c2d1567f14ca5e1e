/// <summary>
/// One of the four tool slots and the bag item equipped in it (itemIndex -1 when empty).
/// </summary>
public class CToolSlotInfo
{
	public int slotIndex;
	public int slotOpend;
	public int itemIndex = -1;
	public int itemId;
	public int itemRank;
	public int inUse;
}
