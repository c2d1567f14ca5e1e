/// <summary>
/// Plain record holding a friend id with two long heart time values.
/// </summary>
public class CFriendHeartTime 
{
	public string id;
	
	public long heartT1;
	public long heartT2;
}
