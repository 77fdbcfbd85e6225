/*
 * A SerializableDictionary from string keys to DialogueBallon values, with no added members.
 */
using System;

[Serializable]
public class StringDialogueDic : SerializableDictionary<string, DialogueBallon>
{
}
