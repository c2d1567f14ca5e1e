using System.Collections.Generic;

/// <summary>
/// The costumes the player owns and wears, one part each for head, body and bag.
/// </summary>
public class CCharacterCostume
{
	public class CPart
	{
		public int inUsed;
		public List<int> has;
	}

	public CPart Head;
	public CPart Body;
	public CPart Bag;
}
