using System;
using System.Collections.Generic;

// 들어온 순서를 지키는 이벤트 목록 (Index로 순서대로 꺼낸다)
[Serializable]
public class EventDataDic : OrderedDictionary<string, EventData>
{
	/// <summary>
	/// i is a position in insertion order. The key at that position is returned alongside the
	/// value.
	/// </summary>
	public EventData Index(int i, out string key)
	{
		var pair = GetAt(i);
		key = pair.Key;
		return pair.Value;
	}
}
