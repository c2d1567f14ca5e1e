// Stand-in for Spine's Atlas: its regions by name. With no atlas file it has none.
using System.Collections.Generic;

namespace Spine
{
	public class Atlas
	{
		List<AtlasRegion> m_lstRegions = new List<AtlasRegion>();

		public AtlasRegion FindRegion(string name)
		{
			return m_lstRegions.Find(r => r.name == name);
		}
	}
}
