/*
 * Closed string-to-ItemInfo dictionary type; adds nothing to its base.
 */
using System;

[Serializable]
public class StringItemInfoDictionary : SerializableDictionary<string, ItemInfo>
{
}
