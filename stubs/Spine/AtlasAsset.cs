// Stand-in for Spine's AtlasAsset: the asset that gives the hero's atlas. With no atlas file the atlas is empty.
using UnityEngine;

public class AtlasAsset : ScriptableObject
{
	public Spine.Atlas GetAtlas()
	{
		return new Spine.Atlas();
	}
}
