using System.Collections.Generic;

/// <summary>
/// The player's tool slots, in slot order.
/// </summary>
public class CToolSlotData
{
	public List<CToolSlotInfo> Data = new List<CToolSlotInfo>();
}
