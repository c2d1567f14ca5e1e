// Stand-in for NGUI's UISprite: a widget showing a sprite of an atlas. Nothing is drawn.
public class UISprite : UIBasicSprite
{
}
