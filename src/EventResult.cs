/*
 * Serializable record of outcome data: nine string lists, each starting empty rather than null,
 * and a checkpoint flag that defaults to false. It only holds data and runs no logic of its own.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EventResult
{
	public List<string> ResultCompleteEvent = new List<string>();
	public List<string> RemoveOneCompleteEvent = new List<string>();
	public List<string> RemoveAllCompleteEvent = new List<string>();
	public List<string> ResultFromNpcToPc = new List<string>();
	public List<string> ResultFromPcToNpc = new List<string>();
	public List<string> ResultAcquireItem = new List<string>();   // "아이템id:개수"
	public List<string> ResultRemoveItem = new List<string>();
	public List<string> ResultAddMemory = new List<string>();
	public List<string> ResultDestroyFo = new List<string>();
	public bool ResultSaveCheckPoint;
}
