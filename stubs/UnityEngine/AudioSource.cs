// Stand-in for UnityEngine.AudioSource (Unity engine): plays clips without sound; a clip plays (isPlaying) until its
// length has passed in real time, unless it loops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing, paused;
		double startedAt, pausedAfter;
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public float minDistance = 1f;

		double played
		{
			get { return paused ? pausedAfter : (Time.unscaled - startedAt) * Mathf.Abs(pitch); }
		}

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || played < clip.length); }
		}

		// Plays the clip from the start, or resumes it after Pause.
		public void Play()
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			startedAt = Time.unscaled - (paused ? pausedAfter / Mathf.Max(Mathf.Abs(pitch), 1e-6f) : 0);
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			pausedAfter = played;
			paused = true;
		}

		public void Stop()
		{
			playing = paused = false;
		}

		// One-shots are not heard and do not count for isPlaying.
		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		void OnEnable()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
