// Stand-in for Spine's Skeleton: named slots, the current skin and the horizontal flip. With no skeleton data it has no slots and an empty skin.
namespace Spine
{
	public class Skeleton
	{
		public Skin Skin = new Skin();
		public bool FlipX;

		public int FindSlotIndex(string slotName)
		{
			return -1;
		}
	}
}
