/*
 * Closes SerializableDictionary over Vector3 keys and int values as a named type.
 */
using System;
using UnityEngine;

[Serializable]
public class Vector3IntDictionary : SerializableDictionary<Vector3, int>
{
}
