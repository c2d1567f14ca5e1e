// Stand-in for 2D Toolkit's tk2dSpriteDefinition: only the sprite's name.
public class tk2dSpriteDefinition
{
	public string name;
}
