using System;
using System.Collections.Generic;

// 인스펙터에서 편집하는 딕셔너리들의 공통 부모
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
