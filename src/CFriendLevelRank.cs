/// <summary>
/// Plain record pairing a friend id with a long score value.
/// </summary>
public class CFriendLevelRank 
{
	public string id;
	public long score;
}
