/// <summary>
/// The result of a finished level, as sent to the server and kept per level.
/// </summary>
public class CLevelCompleteInfo
{
	public int levelNo;
	public int score;
	public int starCount;
	public int gold;
	public int gold_ext;
	public int itemCount;
	public int exp;
	public int move;
}
