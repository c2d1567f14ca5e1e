/// <summary>
/// A row of the costume table. Ids run 1000+ (head), 2000+ (body), 3000+ (bag); a price above
/// 100000 is (price - 100000) diamonds, otherwise gold.
/// </summary>
public class CCostumeInfo
{
	public int id;
	public string front;
	public string back;
	public int price;
}
