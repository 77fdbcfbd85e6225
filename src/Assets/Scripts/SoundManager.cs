/*
 * Plays effects, voices, footsteps and looping music by name through EazySoundManager, using one
 * shared instance that is kept across scene loads. Each name is looked up in a serialized
 * dictionary of SoundInfo entries, and an unknown name does nothing. Each play stores the returned
 * Audio on the shared SoundInfo entry, so replaying an entry replaces that reference. Music keeps
 * a single current track, and the mixer group set through ChangeMusicMixer is given to the current
 * track and to each track started after it.
 */
using System.Collections;
using System.Collections.Generic;
using Hellmade.Sound;
using UnityEngine;
using UnityEngine.Audio;

// 효과음, 목소리, 발소리, 배경음을 이름으로 재생 (Eazy Sound Manager 사용)
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Any later copy destroys itself, so code reaches the one kept manager
    /// through this field.
    /// </summary>
    public static SoundManager instance;

    public StringSoundInfoDic soundDictionary;
    public StringSoundInfoDic musicDictionary;
    public StringSoundInfoDic voiceDictionary;
    public WalkSoundInfoDic walkSoundDictionary;

    // 기본 배경음 믹서 (환풍구에서 바뀌었다가 돌아온다)
    public AudioMixerGroup musicMixer;
    public float musicFadeOutSeconds = 1f;

    public Audio CurrentMusic { get; private set; }
    public string CurrentMusicName { get; private set; }
    /// <summary>
    /// The group PlayMusic gives each new track. It starts as musicMixer and changes through
    /// ChangeMusicMixer or ResetMusicMixer.
    /// </summary>
    AudioMixerGroup currentMixer;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            currentMixer = musicMixer;
        }
        else
            Destroy(gameObject);
    }

    // isHeardByEnemy: 플레이어가 낸 소리처럼 적이 들을 수 있는 소리
    public SoundInfo PlaySound(string name, Vector3 pos, bool isHeardByEnemy = false)
    {
        return PlaySound(name, 1f, pos, isHeardByEnemy);
    }

    public SoundInfo PlaySound(string name, float volume, Vector3 pos, bool isHeardByEnemy)
    {
        if (!soundDictionary.ContainsKey(name))
            return null;

        SoundInfo info = soundDictionary[name];
        // The entry's volume is scaled by the caller's, e.g. 0.8 * 0.5 = 0.4.
        info.audio = EazySoundManager.Play(info.audioClip, info.volume * volume, false, 0f, 0f);

        // Enemies hear only sounds the caller flags, and only while an EnemyManager exists; pos is
        // used for nothing else.
        if (isHeardByEnemy && EnemyManager.instance)
            EnemyManager.instance.HearSound(info.soundSize, pos);
        return info;
    }

    public void PlayVoiceSound(string name, Vector3 pos)
    {
        if (voiceDictionary.ContainsKey(name))
        {
            SoundInfo info = voiceDictionary[name];
            info.audio = EazySoundManager.Play(info.audioClip, info.volume, false, 0f, 0f);
        }
    }

    // step: 몇 번째 걸음인지 (발소리를 번갈아 낸다)
    public SoundInfo PlayWalkSound(WalkSoundEnum walkSound, Vector3 pos, int step)
    {
        // An absent or empty list gives null, which also keeps the modulo below from dividing by
        // zero.
        if (!walkSoundDictionary.ContainsKey(walkSound) || walkSoundDictionary[walkSound].Count == 0)
            return null;

        List<SoundInfo> infos = walkSoundDictionary[walkSound];
        // With three clips, steps 0, 1, 2 and 3 play clips 0, 1, 2 and 0.
        SoundInfo info = infos[step % infos.Count];
        info.audio = EazySoundManager.Play(info.audioClip, info.volume, false, 0f, 0f);
        return info;
    }

    // 지금 배경음을 fadeTime 동안 줄이며 새 배경음을 fadeTime 동안 키운다
    public AudioSource PlayMusic(string name, float fadeTime)
    {
        if (!musicDictionary.ContainsKey(name))
            return null;

        if (CurrentMusic != null)
        {
            // The old track fades out over fadeTime, which replaces the fade-out length it was
            // started with.
            CurrentMusic.FadeOutSeconds = fadeTime;
            CurrentMusic.Stop();
        }

        SoundInfo info = musicDictionary[name];
        CurrentMusic = info.audio = EazySoundManager.Play(info.audioClip, info.volume, true, fadeTime, musicFadeOutSeconds);
        CurrentMusic.AudioSource.outputAudioMixerGroup = currentMixer;
        CurrentMusicName = name;
        return CurrentMusic.AudioSource;
    }

    public void Stop()
    {
        if (CurrentMusic != null)
            CurrentMusic.Stop();
        CurrentMusicName = null;
    }

    public void StopNoFadeOut()
    {
        if (CurrentMusic != null)
        {
            CurrentMusic.FadeOutSeconds = 0f;
            CurrentMusic.Stop();
        }
        CurrentMusicName = null;
    }

    // 배경음 볼륨을 seconds 동안 volume 으로
    public void AudioVolumeChanged(float volume, float seconds)
    {
        if (CurrentMusic != null)
            CurrentMusic.SetVolume(volume, seconds);
    }

    // 배경음이 다음 박자에 이를 때까지 기다린다
    public IEnumerator WaitNextBeat(int bpm)
    {
        if (CurrentMusic == null || !CurrentMusic.IsPlaying)
            yield break;

        // The track is captured here, so a later PlayMusic does not change which track is watched.
        Audio music = CurrentMusic;
        // At 120 bpm a beat lasts 0.5 s. A track at 1.3 s is in beat 2, so the wait ends when its
        // time reaches 1.5 s or when it stops.
        float beatTime = 60f / bpm;
        int beat = (int)(music.AudioSource.time / beatTime);
        yield return new WaitUntil(() => !music.IsPlaying || (int)(music.AudioSource.time / beatTime) != beat);
    }

    public void ChangeMusicMixer(AudioMixerGroup mixerGroup)
    {
        // Stored so that music started later is also routed to this group.
        currentMixer = mixerGroup;
        if (CurrentMusic != null)
            CurrentMusic.AudioSource.outputAudioMixerGroup = mixerGroup;
    }

    public void ResetMusicMixer()
    {
        ChangeMusicMixer(musicMixer);
    }
}
