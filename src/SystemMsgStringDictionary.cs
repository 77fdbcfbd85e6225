/*
 * Closed SystemMessages-to-GameObject dictionary type; adds nothing to its base.
 */
using System;
using UnityEngine;

[Serializable]
public class SystemMsgStringDictionary : SerializableDictionary<SystemMessages, GameObject>
{
}
