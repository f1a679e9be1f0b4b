// Stand-in for 2D Toolkit: tk2dSpriteAnimator, plays a clip of its library on the sprite beside it as game time passes.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	/// <summary>Raised when a clip that does not repeat (WrapMode.Once) has shown its last frame for its time.</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	float clipTime;
	bool paused;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }
	public int CurrentFrame { get; private set; }
	/// <summary>True from Play until Stop or the end of a clip that does not repeat; Pause does not clear it.</summary>
	public bool Playing { get; private set; }

	public tk2dSpriteAnimationClip GetClipByName(string name) { return Library != null ? Library.GetClipByName(name) : null; }

	public bool IsPlaying(string name) { return Playing && CurrentClip != null && CurrentClip.name == name; }

	/// <summary>Starts the named clip from its first frame; a clip already playing goes on.</summary>
	public void Play(string name) { Play(GetClipByName(name)); }

	void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip != CurrentClip || !Playing)
			Begin(clip, 0f);
	}

	public void PlayFrom(string name, float clipStartTime)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		Begin(clip, clip != null ? clipStartTime * clip.fps : 0f);
	}

	public void PlayFromFrame(int frame) { Begin(CurrentClip, frame); }
	public void PlayFromFrame(string name, int frame) { Begin(GetClipByName(name), frame); }
	public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame) { Begin(clip, frame); }

	public void Pause() { paused = true; }
	public void Resume() { paused = false; }
	public void Stop() { Playing = false; }

	public void SetFrame(int frame)
	{
		clipTime = frame;
		ShowFrame(frame);
	}

	void Begin(tk2dSpriteAnimationClip clip, float startTime)
	{
		if (clip == null || clip.frames.Length == 0)
			return;
		CurrentClip = clip;
		Playing = true;
		paused = false;
		clipTime = startTime;
		Advance();
	}

	void Update()
	{
		if (!Playing || paused)
			return;
		clipTime += Time.deltaTime * CurrentClip.fps;
		Advance();
	}

	// clipTime counts frames since the start of the clip.
	void Advance()
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		int n = clip.frames.Length, t = Mathf.FloorToInt(clipTime);
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
		{
			ShowFrame(Mathf.Min(t, n - 1));
			if (t >= n)
			{
				Playing = false;
				if (AnimationCompleted != null)
					AnimationCompleted(this, clip);
			}
		}
		else if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong && n > 1)
		{
			t %= 2 * n - 2;
			ShowFrame(t < n ? t : 2 * n - 2 - t);
		}
		else
		{
			ShowFrame(t % n);
		}
	}

	void ShowFrame(int frame)
	{
		CurrentFrame = frame;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite == null || CurrentClip == null || frame < 0 || frame >= CurrentClip.frames.Length)
			return;
		tk2dSpriteAnimationFrame f = CurrentClip.frames[frame];
		sprite.SetSprite(f.spriteCollection ?? sprite.Collection, f.spriteId);
	}
}
