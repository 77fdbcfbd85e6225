// Stand-in for Eazy Sound Manager's Audio (Hellmade.Sound; only what the game and SoundManager call):
// one clip playing on an AudioSource record, with fades in, out and between volumes.
using UnityEngine;

namespace Hellmade.Sound
{
	public class Audio
	{
		public AudioSource AudioSource { get; private set; }
		public float FadeInSeconds { get; set; }
		public float FadeOutSeconds { get; set; }
		public bool IsPlaying { get { return AudioSource.isPlaying; } }

		float fromVolume, toVolume, fadeSeconds, fadeElapsed;
		bool stopping;

		internal Audio(AudioSource audioSource, AudioClip clip, float volume, bool loop)
		{
			AudioSource = audioSource;
			AudioSource.clip = clip;
			AudioSource.loop = loop;
			toVolume = volume;
		}

		public void Play()
		{
			stopping = false;
			AudioSource.volume = FadeInSeconds > 0 ? 0f : toVolume;
			SetVolume(toVolume, FadeInSeconds);
			AudioSource.Play();
		}

		// Stops after fading out for FadeOutSeconds (at once when it is 0).
		public void Stop()
		{
			if (FadeOutSeconds > 0 && IsPlaying)
			{
				SetVolume(0f, FadeOutSeconds);
				stopping = true;
			}
			else
			{
				AudioSource.Stop();
			}
		}

		public void SetVolume(float volume, float seconds)
		{
			fromVolume = AudioSource.volume;
			toVolume = volume;
			fadeSeconds = seconds;
			fadeElapsed = 0f;
			if (seconds <= 0)
				AudioSource.volume = volume;
		}

		// Called each frame by EazySoundManager: fades, and ends a clip that has played to its end.
		internal void Update()
		{
			if (!IsPlaying)
				return;
			if (fadeElapsed < fadeSeconds)
			{
				fadeElapsed += Time.deltaTime;
				AudioSource.volume = fromVolume + (toVolume - fromVolume) * System.Math.Min(1f, fadeElapsed / fadeSeconds);
			}
			if ((stopping && fadeElapsed >= fadeSeconds) || (!AudioSource.loop && AudioSource.time >= AudioSource.clip.length))
				AudioSource.Stop();
		}
	}
}
