// Stand-in for Eazy Sound Manager's EazySoundManager (Hellmade.Sound; only what SoundManager calls):
// a lasting object that holds an AudioSource for each playing Audio and updates them every frame.
using System.Collections.Generic;
using UnityEngine;

namespace Hellmade.Sound
{
	public class EazySoundManager : MonoBehaviour
	{
		static EazySoundManager instance;
		readonly List<Audio> audios = new List<Audio>();

		static EazySoundManager Instance
		{
			get
			{
				if (!instance)
				{
					GameObject go = new GameObject("EazySoundManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<EazySoundManager>();
				}
				return instance;
			}
		}

		public static Audio Play(AudioClip clip, float volume, bool loop, float fadeInSeconds, float fadeOutSeconds)
		{
			var audio = new Audio(Instance.gameObject.AddComponent<AudioSource>(), clip, volume, loop);
			audio.FadeInSeconds = fadeInSeconds;
			audio.FadeOutSeconds = fadeOutSeconds;
			audio.Play();
			Instance.audios.Add(audio);
			return audio;
		}

		void Update()
		{
			foreach (Audio audio in audios.ToArray())
			{
				audio.Update();
				if (!audio.IsPlaying)
				{
					audios.Remove(audio);
					Destroy(audio.AudioSource);
				}
			}
		}
	}
}
