/// <summary>
/// Plain record holding only a friend's name and id, nothing else.
/// </summary>
public class CFriendInfo {
	public string name;
	public string id;
}
