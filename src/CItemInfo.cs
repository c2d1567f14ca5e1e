/// <summary>
/// A row of the item table: one tool at one rank, its energy, its upgrade cost and materials
/// (id*100+rank, 0 for none) and its sprites.
/// </summary>
public class CItemInfo
{
	public int itemId;
	public int itemRank;
	public int itemEnergy;
	public int upgradeGold;
	public int upgradeItem1;
	public int upgradeItem2;
	public int upgradeItem3;
	public int upgradeItem4;
	public string iconName;
	public string sprName;
}
