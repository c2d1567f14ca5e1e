// Stand-in for Spine's AtlasRegion: an image's place in the atlas.
namespace Spine
{
	public class AtlasRegion
	{
		public float u, v, u2, v2;
		public bool rotate;
		public float offsetX, offsetY;
		public int width, height, originalWidth, originalHeight;
	}
}
