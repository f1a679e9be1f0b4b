// Stand-in for 2D Toolkit: tk2dSprite, a plain sprite.
public class tk2dSprite : tk2dBaseSprite
{
}
