// Stand-in for Spine's Skin: attachments by slot index and name. With no skeleton data it has none.
namespace Spine
{
	public class Skin
	{
		public Attachment GetAttachment(int slotIndex, string name)
		{
			return null;
		}
	}
}
