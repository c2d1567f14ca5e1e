/// <summary>
/// A kind of board cell: gridType -1 void, 0 closed, any other open.
/// </summary>
public class CGridInfo
{
	public int gridId;
	public int gridType;
	public int sprId;
}
