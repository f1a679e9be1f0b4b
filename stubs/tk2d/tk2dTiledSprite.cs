// Stand-in for 2D Toolkit: tk2dTiledSprite, a sprite repeated over its dimensions.
public class tk2dTiledSprite : tk2dBaseSprite
{
}
