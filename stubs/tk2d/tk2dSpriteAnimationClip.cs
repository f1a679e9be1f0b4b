// Stand-in for 2D Toolkit: tk2dSpriteAnimationClip, a named run of frames played at fps with a wrap mode.
using System;

[Serializable]
public class tk2dSpriteAnimationClip
{
	/// <summary>Once plays the frames a single time and ends; the others repeat.</summary>
	public enum WrapMode { Loop, Once, PingPong, RandomLoop }

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode;

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
}
