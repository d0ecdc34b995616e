// Part of the stand-in for Unity's engine (UnityEngine.dll): audio sources and the listener - holders, no sound is made.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		// A clip plays for its length of game time (or until stopped when it loops).
		public bool isPlaying { get { return m_Playing && (loop || clip == null || Time.time - m_StartTime < clip.length); } }
		public void Play() { m_Playing = true; m_StartTime = Time.time; }
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
