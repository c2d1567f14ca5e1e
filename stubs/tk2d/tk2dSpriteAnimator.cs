// Stand-in for 2D Toolkit's tk2dSpriteAnimator: keeps whether its clip is playing. No frames are drawn.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool Playing { get; private set; }

	public void Play()
	{
		Playing = true;
	}

	public void Stop()
	{
		Playing = false;
	}
}
