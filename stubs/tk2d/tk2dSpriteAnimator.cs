// Stand-in for 2D Toolkit's tk2dSpriteAnimator: Play and Stop do nothing; no frames are drawn.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public void Play()
	{
	}

	public void Stop()
	{
	}
}
