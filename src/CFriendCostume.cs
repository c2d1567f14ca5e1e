/// <summary>
/// Holds a friend's name and id together with a CCharacterCostume value.
/// </summary>
public class CFriendCostume 
{
	public string name;
	public string id;
	public CCharacterCostume costume;
}
