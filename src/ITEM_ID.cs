/// <summary>
/// Prize ids that the treasure panel shows with the gold and diamond icons.
/// </summary>
public static class ITEM_ID
{
	public const int GOLD = (int)CBoardManager.eItemId.eGold;
	public const int DIA = 101;
}
