// Stand-in for UnityEngine.ParticleSystem (Unity engine): emits nothing; it plays (isPlaying) from Play until Stop, or
// until its duration has passed in game time unless it loops.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		double startedAt;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startSize = 1f;
		public Color startColor = Color.white;

		public bool isPlaying
		{
			get { return playing && (loop || Time.now - startedAt < duration); }
		}

		public void Play()
		{
			if (!isPlaying)
				startedAt = Time.now;
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
