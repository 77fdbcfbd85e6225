using System;
using System.Collections.Generic;

/// <summary>
/// One event's script and the conditions that gate it. The collections start empty rather than
/// null.
/// </summary>
[Serializable]
public class EventData
{
	// 이벤트 스크립트 (TALK_..., MOVE_..., RESULT_... 한 줄씩)
	public List<string> interactionData = new List<string>();

	public bool isCrtlBlock;
	public bool isRay;
	public string useItem;
	public bool returnDirect;

	// 말을 건 캐릭터 이름 조건 (null이면 조건 없음)
	public string currentPlayer = null;
	public int currentGroupLength;

	// 완료되어 있어야 하는 / 완료되면 안 되는 이벤트
	public List<string> nEvent = new List<string>();
	public List<string> unEvent = new List<string>();
	// 이벤트 완료 횟수가 값 이상 / 이하
	public StringIntDictionary morenEvent = new StringIntDictionary();
	public StringIntDictionary lessnEvent = new StringIntDictionary();
	// 가지고 있어야 하는 / 가지고 있으면 안 되는 아이템
	public List<string> nItem = new List<string>();
	public List<string> unItem = new List<string>();
}
