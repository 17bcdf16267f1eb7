// Stand-in for 2D Toolkit's tk2dSpriteCollectionSize (how texture pixels map to world units); the default is kept.
public class tk2dSpriteCollectionSize
{
}
