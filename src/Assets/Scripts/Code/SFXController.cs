/*
 * Plays one-shot sound effects through a main AudioSource, adding an extra AudioSource for each
 * distinct pitch, and groups environment sounds into one EnvironmentSFXContainer per clip.
 * SetVolume keeps the main and pitched sources at the same volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXController : MonoBehaviour {
	/// <summary>
	/// The time each clip, keyed by instance ID, was last played, used to drop rapid repeats.
	/// </summary>
	Dictionary<int, float> lastPlayedTimes = new Dictionary<int, float>();
	/// <summary>
	/// Keyed by exact float pitch, so 1.1 and 1.10001 get separate sources.
	/// </summary>
	Dictionary<float, AudioSource> PitchedSources = new Dictionary<float, AudioSource>();
	Dictionary<int, EnvironmentSFXContainer> EnvironmentSources = new Dictionary<int, EnvironmentSFXContainer>();

	[SerializeField]
	private AudioSource source;

	public AudioSource Source { get { return source; } }

	public AudioClip SFXMenuNavigate;
	public AudioClip SFXMenuConfirm;
	public AudioClip SFXMenuCancel;

	public AudioClip SFXMonsterTurn;
	public AudioClip SFXMonsterHit;
	public AudioClip SFXMonsterHitCritical;
	public AudioClip SFXMonsterDying;
	public AudioClip SFXBuffApply;
	public AudioClip SFXDebuffApply;
	public AudioClip SFXHealApply;
	public AudioClip SFXLanding;
	public AudioClip SFXRecoverMana;
	public AudioClip SFXEggBreaks;
	public AudioClip SFXEvolve;
	public AudioClip SFXBuySell;
	public AudioClip SFXStartCombat;
	public AudioClip SFXDodge;
	public AudioClip SFXBlacksmithing;

	public static SFXController Instance {
		get { return GameController.Instance.SFX; }
	}

	public void PlaySFX(AudioClip clip, float volume = 1f, float pitch = 1f) {
		if(clip == null) {
			return;
		}

		// A clip replayed within 0.05 seconds of its last play is dropped, whatever pitch or
		// volume is asked for.
		if(!lastPlayedTimes.ContainsKey(clip.GetInstanceID()) || lastPlayedTimes[clip.GetInstanceID()] + 0.05f < Time.time) {
			AudioSource source = this.source;
			if(pitch != 1f) {
				if(PitchedSources.ContainsKey(pitch)) {
					source = PitchedSources[pitch];
				} else {
					// A new pitched source copies the main source's current volume.
					source = gameObject.AddComponent<AudioSource>();
					source.volume = this.source.volume;
					PitchedSources.Add(pitch, source);
				}
			}
			// For pitch 1 the main source is used, and its pitch is reset to 1.
			source.pitch = pitch;
			source.PlayOneShot(clip, volume);
			lastPlayedTimes[clip.GetInstanceID()] = Time.time;
		}
	}

	public void RegisterEnvironmentSFX(EnvironmentSFX environmentSource) {

		EnvironmentSFXContainer source = null;
		// Registrations that share a clip share one container, created on first use; unregistering
		// a clip that has no container does nothing.
		if(EnvironmentSources.ContainsKey(environmentSource.SFX.GetInstanceID())) {
			source = EnvironmentSources[environmentSource.SFX.GetInstanceID()];
		} else {
			source = gameObject.AddComponent<EnvironmentSFXContainer>();
			source.Init(environmentSource.SFX);
			EnvironmentSources.Add(environmentSource.SFX.GetInstanceID(), source);
		}

		source.RegisterEnvironmentSFX(environmentSource);
	}

	public void UnregisterEnvironmentSFX(EnvironmentSFX environmentSource) {
		if(EnvironmentSources.ContainsKey(environmentSource.SFX.GetInstanceID())) {
			EnvironmentSources[environmentSource.SFX.GetInstanceID()].UnregisterEnvironmentSFX(environmentSource);
		}
	}

	public void SetVolume(float value) {
		source.volume = value;
		foreach(AudioSource pitchSource in PitchedSources.Values) {
			pitchSource.volume = value;
		}
	}

	void Start () {
	
	}
	
	void Update () {
	
	}
}
