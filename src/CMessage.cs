/// <summary>
/// A game message in the inbox: a heart sent ("send") or asked for ("req") by a friend.
/// </summary>
public class CMessage
{
	public string messageId;
	public string sendId;
	public string sendName;
	public string sendContents;
	public long sendTime;
}
