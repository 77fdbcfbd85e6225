/*
 * A SerializableDictionary from string keys to GameObject references, adding nothing of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class StringGameObjectDic : SerializableDictionary<string, GameObject>
{
}
