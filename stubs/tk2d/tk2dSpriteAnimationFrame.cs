// Stand-in for 2D Toolkit: tk2dSpriteAnimationFrame, the sprite one frame of a clip shows.
using System;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}
