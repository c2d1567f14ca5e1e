/// <summary>
/// Plain record for one slot: int open and InUse values plus item index, code and rank, the item
/// fields defaulting to 0.
/// </summary>
public class CFriendSlotInfo {
    public int open;
	public int ItemIndex = 0;
	public int ItemCode = 0;
	public int ItemRank= 0;
	public int InUse;
}
