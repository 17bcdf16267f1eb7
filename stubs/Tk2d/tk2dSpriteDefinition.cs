// Stand-in for 2D Toolkit's tk2dSpriteDefinition: one sprite of a collection, by name.
public class tk2dSpriteDefinition
{
    public string name;
}
