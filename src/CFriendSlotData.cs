/// <summary>
/// Holds five CFriendSlotInfo fields and lets callers fetch one by number. GetSlotInfo maps 0 to 4
/// onto slot0 to slot4 and returns null for any other index. It also returns null when that field
/// is unset, so callers must check the result.
/// </summary>
public class CFriendSlotData 
{
	public CFriendSlotInfo slot0;
	public CFriendSlotInfo slot1;
	public CFriendSlotInfo slot2;
	public CFriendSlotInfo slot3;
	public CFriendSlotInfo slot4;

	//===================================
	// 인덱스를 받으면 해당 도구정보를 반환합니다.
	//===================================
	public CFriendSlotInfo GetSlotInfo(int iIndex)
    {
		switch(iIndex)
		{
			case 0:
				return slot0;

			case 1:
				return slot1;

			case 2:
				return slot2;

			case 3:
				return slot3;

			case 4:
				return slot4;

			default:
				return null;
		}
	}

}
