/// <summary>
/// The hero's worn costume numbers (0 = the default look) and the atlas region of each body
/// part and view they give: "<part>_<number>/<view>".
/// </summary>
public class CCustomSkinInfo
{
	/// <summary>
	/// HeadId sets all five head regions below, which use "side" rather than "left" for their
	/// profile view: HeadId 3 gives "head_3/front" through "head_3/side_under".
	/// </summary>
	public int HeadId;
	public int BodyId;
	public int BagId;

	/// <summary>
	/// Joins part, number and view with string.Format; for example ("armLeft", 2, "left") gives
	/// "armLeft_2/left". The id is written as its decimal form, so -1 would give "head_-1/front".
	/// </summary>
	string Region(string part, int id, string view)
	{
		return string.Format("{0}_{1}/{2}", part, id, view);
	}

	public string m_Head_front { get { return Region("head", HeadId, "front"); } }
	public string m_Head_side { get { return Region("head", HeadId, "side"); } }
	public string m_Head_back { get { return Region("head", HeadId, "back"); } }
	public string m_Head_front_under { get { return Region("head", HeadId, "front_under"); } }
	public string m_Head_side_under { get { return Region("head", HeadId, "side_under"); } }

	/// <summary>
	/// All sixteen regions from here through the legs take BodyId, so one body costume number swaps
	/// body, neck, arms and legs together.
	/// </summary>
	public string m_Body_front { get { return Region("body", BodyId, "front"); } }
	public string m_Body_left { get { return Region("body", BodyId, "left"); } }
	public string m_Body_back { get { return Region("body", BodyId, "back"); } }
	public string m_Neck_front { get { return Region("neck", BodyId, "front"); } }
	public string m_Neck_left { get { return Region("neck", BodyId, "left"); } }
	public string m_Neck_back { get { return Region("neck", BodyId, "back"); } }
	/// <summary>
	/// The arms have only front and left views, while body, neck and legs also have a back view.
	/// </summary>
	public string m_ArmRight_front { get { return Region("armRight", BodyId, "front"); } }
	public string m_ArmRight_left { get { return Region("armRight", BodyId, "left"); } }
	public string m_ArmLeft_front { get { return Region("armLeft", BodyId, "front"); } }
	public string m_ArmLeft_left { get { return Region("armLeft", BodyId, "left"); } }
	public string m_LegRight_front { get { return Region("legRight", BodyId, "front"); } }
	public string m_LegRight_left { get { return Region("legRight", BodyId, "left"); } }
	public string m_LegRight_back { get { return Region("legRight", BodyId, "back"); } }
	public string m_LegLeft_front { get { return Region("legLeft", BodyId, "front"); } }
	public string m_LegLeft_left { get { return Region("legLeft", BodyId, "left"); } }
	public string m_LegLeft_back { get { return Region("legLeft", BodyId, "back"); } }

	public string m_Bag_front { get { return Region("bag", BagId, "front"); } }
	public string m_Bag_left { get { return Region("bag", BagId, "left"); } }
	public string m_Bag_back { get { return Region("bag", BagId, "back"); } }
	/// <summary>
	/// The bag item regions use "0" and "1" as their view and follow BagId: BagId 2 gives
	/// "bagItem_2/0" and "bagItem_2/1".
	/// </summary>
	public string m_BagItem_0 { get { return Region("bagItem", BagId, "0"); } }
	public string m_BagItem_1 { get { return Region("bagItem", BagId, "1"); } }
}
