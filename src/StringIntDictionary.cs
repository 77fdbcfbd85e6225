/*
 * A SerializableDictionary from string keys to int values, with no members of its own.
 */
using System;

[Serializable]
public class StringIntDictionary : SerializableDictionary<string, int>
{
}
