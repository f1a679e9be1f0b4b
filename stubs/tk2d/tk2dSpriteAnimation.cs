// Stand-in for 2D Toolkit: tk2dSpriteAnimation, a library of clips an animator plays.
using System;
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The first clip that has a name and frames, or null.</summary>
	public tk2dSpriteAnimationClip FirstValidClip
	{
		get { return Array.Find(clips, c => c != null && !string.IsNullOrEmpty(c.name) && c.frames.Length > 0); }
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return Array.Find(clips, c => c != null && c.name == name);
	}
}
