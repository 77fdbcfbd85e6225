/*
 * Holds one object's events in insertion order and a string-keyed table of EventResult entries.
 */
using System;
using System.Collections.Generic;

// Resources/EventData/<씬>/<오브젝트>.json 한 파일
[Serializable]
public class EventList
{
	public EventDataDic list = new EventDataDic();
	public Dictionary<string, EventResult> eventResult = new Dictionary<string, EventResult>();
}
