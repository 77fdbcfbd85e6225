using Hellmade.Sound;
using UnityEngine;

// SoundManager 의 사전에 든 소리 하나: 클립, 볼륨, 적에게 들리는 크기, 마지막으로 재생 중인 Audio
// (인스펙터에서 채운 사전의 값으로 직렬화된다; 캐릭터의 walkSound 는 직렬화하지 않아 소리가 나기 전까지 null)
[System.Serializable]
public class SoundInfo
{
    public AudioClip audioClip;
    /// <summary>
    /// Defaults to full volume when the inspector leaves it unset.
    /// </summary>
    public float volume = 1f;
    // 적이 듣는 소리의 크기 (칸 수, EnemyCharacter.HearSound)
    public float soundSize = 0f;
    public Audio audio;
}
