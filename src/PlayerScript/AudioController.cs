/*
 * Plays background music through two AudioSources that take turns, and fades between them by
 * driving two exposed mixer volume parameters in decibels each frame. PlayBGM starts the new clip
 * on the idle source, flips isPrimaryPlaying and arms a crossfade. Update then runs that fade and
 * wraps clips listed in LoopDefines back to their loop start. Clip pairs in ConnectedAudios
 * continue at the same sample position with a longer equal-power fade. StartCombat pauses the
 * current source, so EndCombat can unpause it and fade back to the music that was interrupted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class AudioController : MonoBehaviour
{
    public AudioClip Intro;
    public AudioClip MainTheme;
    public AudioClip Combat;
    public AudioClip CombatAlternative;
    public AudioClip Boss;
    public AudioClip KeeperBattle;

    [SerializeField]
    private AudioSource audioSourcePrimary;

    [SerializeField]
    private AudioSource audioSourceSecondary;

    [SerializeField]
    private AudioMixerSnapshot primaryPlaying;

    [SerializeField]
    private AudioMixerSnapshot secondaryPlaying;

    [SerializeField]
    private AudioMixer mixer;

    /// <summary>
    /// Resolves through GameController.Instance, so it is valid only once that object exists and
    /// its Audio field is assigned.
    /// </summary>
    public static AudioController Instance
    {
        get
        {
            return GameController.Instance.Audio;
        }
    }

    /// <summary>
    /// Unordered clip pairs. When switching from either clip to its partner, the new clip starts at
    /// the old clip's position.
    /// </summary>
    public List<ConnectedAudioClips> ConnectedAudios;

    /// <summary>
    /// Clips whose playback jumps back from the end of the intro-plus-loop span to the start of the
    /// loop.
    /// </summary>
    public List<AudioLoopDefine> LoopDefines;

    /// <summary>
    /// Tracks only music requested through PlayLevelBGM. Combat music started by StartCombat does
    /// not change it.
    /// </summary>
    public AudioClip CurrentLevelBGM { get; protected set; }

    /// <summary>
    /// True when audioSourcePrimary holds the current music. Every helper taking a bool "primary"
    /// is called with this flag or its negation.
    /// </summary>
    protected bool isPrimaryPlaying;

    protected bool isCrossFading;
    protected float crossFadeTimer;
    protected float crossFadeDuration;

    public AudioClip CombatAudio
    {
        get
        {
            // Follows the options setting: the regular Combat clip when the alternative theme is
            // off, CombatAlternative when it is on.
            if (!OptionsManager.Instance.OptionsData.AlternativeBattleTheme)
            {
                return Combat;
            }

            return CombatAlternative;
        }
    }
    public void PlayLevelBGM(AudioClip bgm, float volume = 1, float transitionTime = .5f)
    {
        // Asking again for the clip already recorded here does nothing, so a running track is not
        // restarted or faded.
        if (CurrentLevelBGM != bgm)
        {
            CurrentLevelBGM = bgm;
            PlayBGM(bgm, volume, transitionTime);
        }
    }

    protected CrossFadeType crossFadeType;

    public enum CrossFadeType
    {
        Linear,
        EqualPower
    }

    public AudioSource GetAudioSource(bool primary)
    {
        return (primary) ? audioSourcePrimary : audioSourceSecondary;
    }

    /// <summary>
    /// Linear 0..1 volume targets for each source, set by PlayBGM and turned into decibels by
    /// GetMaxVolume.
    /// </summary>
    protected float primaryMaxVolume;
    protected float secondaryMaxVolume;

    public float GetMaxVolumePercent(bool primary)
    {
        return (primary) ? primaryMaxVolume : secondaryMaxVolume;
    }

    public float GetMaxVolume(bool primary)
    {
        float p = GetMaxVolumePercent(primary);
        // Maps 0..1 onto a decibel curve with a floor of -80. For example, 1 gives 0 dB, 0 gives
        // log10(0.0001)*20 = -80 dB, and 0.5 gives about -6 dB.
        return Mathf.Log10(Mathf.Lerp(0.0001f, 1f, p)) * 20;
    }

    public void SetMaxVolume(bool primary, float volume)
    {
        if (primary)
        {
            primaryMaxVolume = volume;
        }
        else
        {
            secondaryMaxVolume = volume;
        }
    }
    private AudioMixerSnapshot GetMixerSnapshot(bool primary)
    {
        return (primary) ? primaryPlaying : secondaryPlaying;
    }
    /// <summary>
    /// These names must match the exposed parameters on the mixer, or SetFloat in Update has no
    /// effect.
    /// </summary>
    private string GetVolumeParameter(bool primary)
    {
        return (primary) ? "Volume1" : "Volume2";
    }

    protected void PlayBGM(AudioClip bgm, float volume, float transitionTime)
    {
        if (GameController.DisableAudio) { return; }

        crossFadeDuration = transitionTime;
        crossFadeTimer = 0f;

        // Stays 0 unless the clips are connected, in which case the new source starts at the
        // beginning of its clip.
        int oldSamples = 0;
        isCrossFading = true;

        crossFadeType = CrossFadeType.Linear;

        // Reads the source that is still the current one, before the flip below.
        AudioSource ausrc = GetAudioSource(isPrimaryPlaying);

        foreach (var con in ConnectedAudios)
        {
            // Matches the pair in either order. On a match the new clip continues from the old
            // sample position with a 2-second equal-power fade, instead of the requested
            // transitionTime.
            if ((ausrc.clip == con.Clip1 && bgm == con.Clip2) || (ausrc.clip == con.Clip2 && bgm == con.Clip1))
            {
                oldSamples = ausrc.timeSamples;

                crossFadeDuration = 2f;
                crossFadeType = CrossFadeType.EqualPower;
                break;
            }
        }

        // After the flip, the other source becomes current. Update fades the old source out and
        // this one in, so the flip has to happen before the max volume and clip are set.
        isPrimaryPlaying = !isPrimaryPlaying;
        SetMaxVolume(isPrimaryPlaying, volume);

        AudioSource audiosrc = GetAudioSource(isPrimaryPlaying);
        // Stops whatever the incoming source last played, for example music left paused by
        // StartCombat, before loading the new clip.
        audiosrc.Stop();
        audiosrc.clip = bgm;
        audiosrc.timeSamples = oldSamples;

        audiosrc.Play();
    }

    public void StopBGM()
    {
        GetAudioSource(isPrimaryPlaying).Stop();
    }

    public void StartCombat()
    {
        // Encounters are checked in priority order: an explicit audio override, then champion,
        // Infinity Arena, keeper battle, and finally the regular combat theme. Each case restarts
        // only when a different clip is playing.
        if (CombatController.Instance.CurrentEncounter.AudioOverride != null)
        {
            if (GetAudioSource(isPrimaryPlaying).clip != CombatController.Instance.CurrentEncounter.AudioOverride)
            {
                // Pausing rather than stopping keeps the level music's position, which EndCombat
                // resumes from on this same source after PlayBGM flips isPrimaryPlaying.
                GetAudioSource(isPrimaryPlaying).Pause();
                PlayBGM(CombatController.Instance.CurrentEncounter.AudioOverride, 1, .1f);
            }
        }
        else if (CombatController.Instance.CurrentEncounter.IsChampion == true)
        {
            if (GetAudioSource(isPrimaryPlaying).clip != Boss)
            {
                GetAudioSource(isPrimaryPlaying).Pause();
                PlayBGM(Boss, 1, .1f);
            }
        }
        else if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
        {
            if (GetAudioSource(isPrimaryPlaying).clip != CombatAlternative)
            {
                GetAudioSource(isPrimaryPlaying).Pause();
                PlayBGM(CombatAlternative, 0.9f, .1f);
            }
        }
        else if (CombatController.Instance.CurrentEncounter.IsKeeperBattle == true)
        {
            if (GetAudioSource(isPrimaryPlaying).clip != KeeperBattle)
            {
                GetAudioSource(isPrimaryPlaying).Pause();
                PlayBGM(KeeperBattle, 0.7f, .1f);
            }
        }
        else
        {
            if (GetAudioSource(isPrimaryPlaying).clip != CombatAudio)
            {
                GetAudioSource(isPrimaryPlaying).Pause();
                // The alternative theme is played at 0.9 and the regular one at full volume, the
                // same 0.9 used for the Infinity Arena case.
                PlayBGM(CombatAudio, OptionsManager.Instance.OptionsData.AlternativeBattleTheme ? .9f : 1f, .1f);
            }
        }
    }
    public void CombatVictory()
    {
    }
    public void EndCombat()
    {
        // When the encounter keeps its music, none of this runs and the combat track keeps playing
        // as the current source.
        if (CombatController.Instance.CurrentEncounter.ContinueAudioAfterCombat == false)
        {
            // The non-current source is the one StartCombat paused. Unpausing resumes it where it
            // stopped, and the 1-second linear fade with the flip makes it current again.
            GetAudioSource(!isPrimaryPlaying).UnPause();

            isCrossFading = true;
            crossFadeTimer = 0f;
            crossFadeDuration = 1f;

            crossFadeType = CrossFadeType.Linear;

            isPrimaryPlaying = !isPrimaryPlaying;
        }
    }

    void Start()
    {
    }

    [System.Serializable]
    public struct ConnectedAudioClips
    {
        public AudioClip Clip1;
        public AudioClip Clip2;
    }

    [System.Serializable]
    public struct AudioLoopDefine
    {
        public AudioClip Clip;
        /// <summary>
        /// Both in seconds. They are multiplied by the clip's frequency in Update to get sample
        /// counts.
        /// </summary>
        public float IntroDuration;
        public float LoopDuration;
    }

    void Update()
    {
        if (isCrossFading)
        {
            crossFadeTimer += Time.deltaTime;
            // Clamped so the final frame lands exactly on the target volumes even when the timer
            // overshoots the duration.
            float percent = Mathf.Clamp01(crossFadeTimer / crossFadeDuration);

            if (crossFadeType == CrossFadeType.Linear)
            {
                // Linear in decibels: the outgoing source goes from its max to -80 and the
                // incoming one from -80 to its max.
                mixer.SetFloat(GetVolumeParameter(!isPrimaryPlaying), Mathf.Lerp(GetMaxVolume(!isPrimaryPlaying), -80f, percent));
                mixer.SetFloat(GetVolumeParameter(isPrimaryPlaying), Mathf.Lerp(-80f, GetMaxVolume(isPrimaryPlaying), percent));
            }
            else if (crossFadeType == CrossFadeType.EqualPower)
            {
                // Log-shaped curves. With both max volumes at 0 dB, the outgoing source goes from
                // 0 to log10(0.0001)*20 = -80 dB and the incoming one from -80 to 0, and both are
                // about -6 dB at the midpoint.
                mixer.SetFloat(GetVolumeParameter(!isPrimaryPlaying), GetMaxVolume(!isPrimaryPlaying) + (Mathf.Log10(Mathf.Lerp(1, 0.0001f, percent)) * ((80 - GetMaxVolume(!isPrimaryPlaying)) / 4f)));
                mixer.SetFloat(GetVolumeParameter(isPrimaryPlaying), GetMaxVolume(isPrimaryPlaying) + (Mathf.Log10(Mathf.Lerp(0.0001f, 1, percent)) * ((80 - GetMaxVolume(!isPrimaryPlaying)) / 4f)));
            }

            // Fading stops only after the timer passes the duration, so the frame with percent at
            // 1 has already been applied.
            if (crossFadeTimer > crossFadeDuration)
            {
                isCrossFading = false;
            }
        }

        if (GetAudioSource(isPrimaryPlaying).isPlaying)
        {
            foreach (var audioLoop in LoopDefines)
            {
                if (GetAudioSource(isPrimaryPlaying).clip == audioLoop.Clip)
                {
                    // Example: with a 5 s intro and a 60 s loop at 44100 Hz, a position past
                    // 65*44100 = 2,866,500 samples is moved back by 2,646,000 samples. That lands
                    // near 5 s and keeps the overshoot, so the loop stays seamless.
                    if (GetAudioSource(isPrimaryPlaying).timeSamples > (audioLoop.IntroDuration + audioLoop.LoopDuration) * GetAudioSource(isPrimaryPlaying).clip.frequency)
                    {
                        GetAudioSource(isPrimaryPlaying).timeSamples -= Mathf.RoundToInt(audioLoop.LoopDuration * GetAudioSource(isPrimaryPlaying).clip.frequency);
                    }
                }
            }
        }
    }
}
