/// <summary>
/// A stack of boosters or level tools, by its server name.
/// </summary>
public class CBoosterItem
{
	public string itemName;
	public int piece;
}
