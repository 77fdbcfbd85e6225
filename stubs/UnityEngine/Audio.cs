// Stand-in for Unity's audio (only what the game calls): records what is asked, nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startedAt, offset;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		// True after Play until Stop: nothing ends by itself.
		public bool isPlaying { get; private set; }
		// The play position runs with the game's time while playing (and wraps when looping).
		public float time
		{
			get
			{
				float t = isPlaying ? offset + (Time.time - startedAt) : offset;
				return loop && clip != null && clip.length > 0 ? t % clip.length : t;
			}
			set { offset = value; startedAt = Time.time; }
		}
		public void Play() { if (isPlaying) offset = 0; startedAt = Time.time; isPlaying = true; }
		public void Stop() { isPlaying = false; offset = 0; }
	}

	// A blank clip a host can make: new AudioClip("name", lengthInSeconds).
	public class AudioClip : Object
	{
		/// <summary>
		/// Unity's AudioClip has no public constructor, and its length is read-only.
		/// </summary>
		public AudioClip(string name = null, float length = 0f) { this.name = name; this.length = length; }
		public float length { get; set; }
	}

	public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
