// Stand-in for Spine's RegionAttachment: an image path with the atlas region's UVs, offsets and sizes copied in.
namespace Spine
{
	public class RegionAttachment : Attachment
	{
		public string Path;
		public object RendererObject;
		public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
		public float[] uvs = new float[8];
		public float[] offset = new float[8];

		public void SetUVs(float u, float v, float u2, float v2, bool rotate)
		{
			if (rotate)
			{
				uvs = new float[] { u2, v2, u, v2, u, v, u2, v };
			}
			else
			{
				uvs = new float[] { u, v2, u, v, u2, v, u2, v2 };
			}
		}

		// Corners of the region's trimmed image around its centre, unscaled and unrotated.
		public void UpdateOffset()
		{
			float x = regionOffsetX - regionOriginalWidth / 2;
			float y = regionOffsetY - regionOriginalHeight / 2;
			float x2 = x + regionWidth;
			float y2 = y + regionHeight;
			offset = new float[] { x, y, x, y2, x2, y2, x2, y };
		}
	}
}
