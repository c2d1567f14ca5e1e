// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite that keeps the name of the sprite it shows, its colour and sorting order. No rendering.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;

	public int SortingOrder { get; set; }

	public tk2dSpriteDefinition CurrentSprite { get; private set; }

	public void SetSprite(string name)
	{
		CurrentSprite = new tk2dSpriteDefinition { name = name };
	}
}
