// Stand-in for Spine's RegionAttachment: an image path and the atlas region's place and sizes. Nothing is drawn, so its
// UVs and corners are not computed.
namespace Spine
{
	public class RegionAttachment : Attachment
	{
		public string Path;
		public object RendererObject;
		public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;

		public void SetUVs(float u, float v, float u2, float v2, bool rotate)
		{
		}

		public void UpdateOffset()
		{
		}
	}
}
