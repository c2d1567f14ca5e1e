// Stand-in for NGUI's UI2DSprite: a widget showing a Unity Sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D { get; set; }

	public override void MakePixelPerfect()
	{
		if (sprite2D == null)
			return;
		width = Mathf.RoundToInt(sprite2D.rect.width);
		height = Mathf.RoundToInt(sprite2D.rect.height);
	}
}
