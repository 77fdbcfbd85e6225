/*
 * Closes SerializableDictionary over string keys and Vector2 values as a named type.
 */
using System;
using UnityEngine;

[Serializable]
public class StringVectorDic : SerializableDictionary<string, Vector2>
{
}
