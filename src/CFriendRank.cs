/// <summary>
/// Plain record pairing a friend id with a long rank and level.
/// </summary>
public class CFriendRank 
{
	public string id;
	public long rank;
	public long level;
}
