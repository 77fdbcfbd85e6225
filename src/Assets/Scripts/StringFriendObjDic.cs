/*
 * A SerializableDictionary from string keys to FriendObjInfo values, with no added members.
 */
using System;

[Serializable]
public class StringFriendObjDic : SerializableDictionary<string, FriendObjInfo>
{
}
