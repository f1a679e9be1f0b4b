// Stand-in for 2D Toolkit: tk2dClippedSprite, a sprite showing only a rectangle of itself (in 0..1 sprite space).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 clipBottomLeft = Vector2.zero;
	public Vector2 clipTopRight = Vector2.one;

	public Rect ClipRect
	{
		get { return new Rect(clipBottomLeft, clipTopRight - clipBottomLeft); }
		set
		{
			clipBottomLeft = value.min;
			clipTopRight = value.max;
		}
	}
}
