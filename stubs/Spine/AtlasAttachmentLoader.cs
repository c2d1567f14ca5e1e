// Stand-in for Spine's AtlasAttachmentLoader: finds a region by name in its atlases.
namespace Spine
{
	public class AtlasAttachmentLoader
	{
		Atlas[] m_atlasArray;

		public AtlasAttachmentLoader(params Atlas[] atlasArray)
		{
			m_atlasArray = atlasArray;
		}

		public AtlasRegion FindRegion(string name)
		{
			foreach (Atlas atlas in m_atlasArray)
			{
				AtlasRegion region = atlas.FindRegion(name);
				if (region != null)
				{
					return region;
				}
			}
			return null;
		}
	}
}
