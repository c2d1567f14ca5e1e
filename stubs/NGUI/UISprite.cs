// Stand-in for NGUI's UISprite: a widget showing a sprite of an atlas, known by its name.
public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
}
