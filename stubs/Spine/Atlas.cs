// Stand-in for Spine's Atlas: its regions by name. With no atlas file it has none.
namespace Spine
{
	public class Atlas
	{
		public AtlasRegion FindRegion(string name)
		{
			return null;
		}
	}
}
