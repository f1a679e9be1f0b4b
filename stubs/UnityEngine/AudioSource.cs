// Stand-in for the Unity engine: AudioSource, a player of one clip. Nothing is heard; the play position advances with the
// game clock (Time.time) times pitch, ends with the clip, and can be paused, resumed and moved.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip currentClip;
		float soundVolume = 1f;
		bool playing, paused;
		float startSamples, startTime;

		public AudioClip clip { get { return currentClip; } set { currentClip = value; Seek(0f); } }
		public float volume { get { return soundVolume; } set { soundVolume = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;

		public bool isPlaying { get { return playing && Position() >= 0f; } }

		/// <summary>Play position in samples of the clip.</summary>
		public int timeSamples
		{
			get { float p = Position(); return p > 0f ? (int)p : 0; }
			set { Seek(value); }
		}

		/// <summary>Where playback is now; negative once the clip has ended.</summary>
		float Position()
		{
			if (!playing || currentClip == null)
				return startSamples;
			float p = startSamples + (Time.time - startTime) * pitch * currentClip.frequency;
			int length = currentClip.samples;
			return length > 0 && p >= length ? -1f : p;
		}

		void Seek(float samples)
		{
			startSamples = samples;
			startTime = Time.time;
		}

		/// <summary>Plays the clip from the current position (from the start if it was already playing or had ended).</summary>
		public void Play()
		{
			float p = Position();
			Seek(playing ? 0f : p);
			playing = currentClip != null;
			paused = false;
		}

		public void Stop()
		{
			playing = paused = false;
			Seek(0f);
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			Seek(Position());
			playing = false;
			paused = true;
		}

		public void UnPause()
		{
			if (!paused)
				return;
			Seek(startSamples);
			playing = true;
			paused = false;
		}

		/// <summary>Plays a clip over whatever else plays, leaving this source's clip and state alone.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
