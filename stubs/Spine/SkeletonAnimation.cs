// Stand-in for Spine's SkeletonAnimation component: a skeleton and its animation state. No rendering.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public float timeScale = 1.0f;
	[System.NonSerialized]
	public Spine.Skeleton skeleton = new Spine.Skeleton();
	[System.NonSerialized]
	public Spine.AnimationState state = new Spine.AnimationState();
}
