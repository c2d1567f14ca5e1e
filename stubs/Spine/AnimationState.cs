// Stand-in for Spine's AnimationState: the calls that set and queue a skeleton's animations. There is no animation data
// and nothing is drawn, so they do nothing.
namespace Spine
{
	public class AnimationState
	{
		public void SetAnimation(int trackIndex, string animationName, bool loop)
		{
		}

		public void AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
		}

		public void ClearTracks()
		{
		}
	}
}
