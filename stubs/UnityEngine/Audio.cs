// Stand-in for UnityEngine.AudioSource: play state without sound; a clip plays for its length in game time, or until Stop when looping.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		bool playing;
		float end;

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time < end); }
		}

		public void Play()
		{
			playing = true;
			end = Time.time + (clip != null ? clip.length : 0f);
		}

		public void Stop() { playing = false; }
	}
}
