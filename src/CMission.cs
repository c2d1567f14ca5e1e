/// <summary>
/// A level goal: name is "score", "percent", "treasure", "set" or "item".
/// </summary>
public class CMission
{
	public string name;
	public int target;
	public string icon;
}
