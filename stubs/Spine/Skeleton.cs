// Stand-in for Spine's Skeleton: named slots, the current skin and the horizontal flip. With no skeleton data it has no slots and an empty skin.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		List<string> m_lstSlotNames = new List<string>();
		public Skin Skin = new Skin();
		public bool FlipX;

		public int FindSlotIndex(string slotName)
		{
			return m_lstSlotNames.IndexOf(slotName);
		}
	}
}
