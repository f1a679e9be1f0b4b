/*
 * Plays Audio either as a sound effect or as the level music, then finishes without waiting for
 * playback.
 */
using UnityEngine;

public class PlayAudioAction : ScriptAction
{
	public AudioClip Audio;
	public bool IsSoundEffect;

	public override void StartNode(ScriptImpulse impulse)
	{
		if (IsSoundEffect)
		{
			SFXController.Instance.PlaySFX(Audio);
		}
		else
		{
			AudioController.Instance.PlayLevelBGM(Audio);
		}
		
		Finish();
	}
}
