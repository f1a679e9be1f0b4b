using Host;
using UnityEngine;
using Xunit;

/// <summary>Music and sound effects: the two music sources cross-fade through the mixer's "Volume1"/"Volume2" (dB), clips
/// are described by length and rate (1000 samples a second here, so a source's timeSamples reads in milliseconds).</summary>
public class AudioTests
{
	static AudioController Audio { get { return AudioController.Instance; } }

	static AudioClip Clip(string name, int seconds) { return AudioClip.Create(name, seconds * 1000, 2, 1000, false); }

	/// <summary>The mixer volume (dB) of the music source.</summary>
	static float Volume(AudioSource source)
	{
		var mixer = (UnityEngine.Audio.AudioMixer)typeof(AudioController).GetField("mixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Audio);
		float value;
		Assert.True(mixer.GetFloat(source == Audio.GetAudioSource(true) ? "Volume1" : "Volume2", out value));
		return value;
	}

	/// <summary>The music source that has the clip.</summary>
	static AudioSource Source(AudioClip clip)
	{
		return Audio.GetAudioSource(true).clip == clip ? Audio.GetAudioSource(true) : Audio.GetAudioSource(false);
	}

	[Fact]
	public void AreaMusicFadesIntoTheBattleThemeAndResumesWhereItStoppedAfterTheFight()
	{
		GameHost host = World.Boot();
		AudioClip area = Audio.CurrentLevelBGM, battle = Audio.Combat;   // the test area's music, which its MapSettings started
		Assert.NotNull(area);
		Assert.NotNull(battle);
		AudioSource areaMusic = Source(area);
		Assert.InRange(Volume(areaMusic), -79f, -1f);              // fading in
		host.RunFrames(60);
		Assert.True(areaMusic.isPlaying);
		Assert.Equal(0f, Volume(areaMusic));
		Assert.Equal(-80f, Volume(Source(null)));

		Fight.WalkIntoTheWildMonsters(host);
		host.RunFrames(45);                                        // the battle theme comes in half a second into the fight
		AudioSource battleMusic = Source(battle);
		Assert.True(battleMusic.isPlaying && !areaMusic.isPlaying);
		Assert.Equal(0f, Volume(battleMusic));
		Assert.Equal(-80f, Volume(areaMusic));
		int pausedAt = areaMusic.timeSamples;

		Assert.True(Fight.RunUntil(host, () => CombatUIController.Instance.StartMenu.Menu.IsSelecting, 120), "the start menu opens");
		host.RunFrames(30);
		host.Press("Confirm");
		foreach (Monster enemy in CombatController.Instance.Enemies)
			enemy.CurrentHealth = 1;
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 3000, "Confirm"), "the fight is won");
		host.RunFrames(63);                                        // a fade of one second back to the area's music
		Assert.True(areaMusic.isPlaying);
		Assert.InRange(areaMusic.timeSamples, pausedAt + 1000, pausedAt + 1100);
		Assert.Equal(0f, Volume(areaMusic));
		Assert.Equal(-80f, Volume(battleMusic));
	}

	[Fact]
	public void ARetreatFromTheBattleThemeFadesBackToTheAreaMusic()
	{
		GameHost host = Fight.Encounter();
		AudioSource battleMusic = Source(Audio.Combat), areaMusic = Source(Audio.CurrentLevelBGM);
		Assert.True(battleMusic.isPlaying && !areaMusic.isPlaying);
		Fight.Keys(host, "Down", "Down", "Confirm", "Confirm");   // Retreat, "Use Smoke Bomb to retreat?" yes
		Assert.True(Fight.RunUntil(host, () => GameStateManager.Instance.IsExploring(), 300), "the player retreats");
		host.RunFrames(63);
		Assert.True(areaMusic.isPlaying);
		Assert.Equal(0f, Volume(areaMusic));
		Assert.Equal(-80f, Volume(battleMusic));
		World.NoExceptions(host);
	}

	[Fact]
	public void ALoopedThemeJumpsBackToItsLoopAndAConnectedThemeTakesOverAtTheSamePlace()
	{
		GameHost host = World.Boot();
		AudioClip day = Clip("Day", 600), night = Clip("Night", 600);
		Audio.LoopDefines.Add(new AudioController.AudioLoopDefine { Clip = day, IntroDuration = 1f, LoopDuration = 2f });
		Audio.ConnectedAudios.Add(new AudioController.ConnectedAudioClips { Clip1 = day, Clip2 = night });
		Audio.PlayLevelBGM(day);
		host.RunFrames(240);                                       // 4 s: past the loop's end (3 s) once, back by 2 s
		int at = Source(day).timeSamples;
		Assert.InRange(at, 1950, 2050);

		Audio.PlayLevelBGM(night, 1f, 0.5f);
		Assert.InRange(Source(night).timeSamples, at, at + 20);    // night goes on from where day was
		host.RunFrames(60);                                        // an equal-power fade of 2 s, not the 0.5 s asked for
		Assert.InRange(Volume(Source(night)), -40f, -1f);
		host.RunFrames(75);
		Assert.Equal(0f, Volume(Source(night)));
		Assert.Equal(-80f, Volume(Source(day)), 2);
	}

	[Fact]
	public void ASoundEffectPlaysOnceAFrameAndPitchedOnesGetTheirOwnSource()
	{
		GameHost host = World.Boot();
		SFXController sfx = SFXController.Instance;
		AudioClip hit = Clip("Hit", 1);
		int sources = sfx.GetComponents<AudioSource>().Length;
		sfx.PlaySFX(hit, 1f, 1.5f);
		Assert.Equal(sources + 1, sfx.GetComponents<AudioSource>().Length);
		sfx.PlaySFX(hit, 1f, 2f);                                  // the same clip again within 0.05 s: not played
		Assert.Equal(sources + 1, sfx.GetComponents<AudioSource>().Length);
		host.RunFrames(4);
		sfx.PlaySFX(hit, 1f, 2f);
		sfx.PlaySFX(Clip("Step", 1), 1f, 1.5f);                    // another clip, a pitch that has its source
		AudioSource[] all = sfx.GetComponents<AudioSource>();
		Assert.Equal(sources + 2, all.Length);
		Assert.Equal(2f, all[all.Length - 1].pitch);
	}
}
