using System.Collections.Generic;

/// <summary>
/// The costume table, one list per part.
/// </summary>
public class CCostumeData
{
	public List<CCostumeInfo> Head;
	public List<CCostumeInfo> Body;
	public List<CCostumeInfo> Bag;
}
