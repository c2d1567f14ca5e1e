using System.Collections.Generic;

/// <summary>
/// The bag (InventorySize rows of four items) and the booster stacks.
/// </summary>
public class CUserItemData
{
	public int InventorySize = 15;
	public List<CUserItem> Data = new List<CUserItem>();
	public List<CBoosterItem> BoosterData = new List<CBoosterItem>();
	public Dictionary<CBoardManager.eItemId, CBoosterItem> mapBoosterData = new Dictionary<CBoardManager.eItemId, CBoosterItem>();
}
