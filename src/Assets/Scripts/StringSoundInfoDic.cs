/*
 * A serializable lookup from sound names to SoundInfo, used by SoundManager's play-by-name calls.
 */
using System;

[Serializable]
public class StringSoundInfoDic : SerializableDictionary<string, SoundInfo>
{
}
