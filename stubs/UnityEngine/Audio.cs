// Stands in for UnityEngine.AudioSource: keeps its settings and whether it plays; nothing sounds.
namespace UnityEngine
{
	/// <summary>
	/// Plays from Play (or PlayDelayed) until Stop, or until the clip's length has passed in unscaled
	/// time when it does not loop.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool playing;
		float endTime;

		public bool isPlaying { get { return playing && (loop || Time.unscaledTime < endTime); } }

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			playing = clip != null;
			if (playing) endTime = Time.unscaledTime + delay + clip.length;
		}

		public void Stop() { playing = false; }
	}
}
