// Stand-in for Spine's AtlasAsset: the asset that gives the hero's atlas. With no atlas file the atlas is empty.
using UnityEngine;

public class AtlasAsset : ScriptableObject
{
	Spine.Atlas m_atlas;

	public Spine.Atlas GetAtlas()
	{
		if (m_atlas == null)
		{
			m_atlas = new Spine.Atlas();
		}
		return m_atlas;
	}
}
