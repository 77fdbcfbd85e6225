/*
 * A SerializableDictionary from string keys to CharacterInfo entries, adding no members of its
 * own.
 */
using System;

[Serializable]
public class CharacterInfoDic : SerializableDictionary<string, CharacterInfo>
{
}
