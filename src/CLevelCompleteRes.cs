using System.Collections.Generic;

/// <summary>
/// The server's answer to a finished level: the items given.
/// </summary>
public class CLevelCompleteRes
{
	public List<CUserItem> items;
}
