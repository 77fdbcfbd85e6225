/*
 * Holds an object's scripted events in three pairs of dictionaries (plain, ray-triggered and
 * item-triggered), each pair split into satisfied and unsatisfied. The chosen event runs through
 * GameManager.instance.EventHandler. SetInteraction sorts the event list into the satisfied side,
 * subscribes to condition and inventory changes, and re-sorts at once. Every later notification
 * re-checks completed-event counts and inventory items and moves entries between the two sides of
 * each pair. EventOccur, EventOccurByItem and OccurEventByRay are coroutines started by callers
 * such as tile triggers, and only entries on the satisfied side can run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hellmade.Sound;
using UnityEngine;

public class InteractionObject : MonoBehaviour
{
	/// <summary>
	/// This is raised for the whole of OccurEventByRay, from its start until two seconds after the
	/// first directional input.
	/// </summary>
	public bool recentOccuredEventByRayFlag;
	
	private Vector3 posByCam;

	// 에디터에서 인포시키는 것과, Ray가 감지하여 인포시키는 것은 성격이 다릅니다. 
	public GameObject InformerPrefab;
	[Tooltip("상호작용 알림을 추가할지 말지 선택하는 기능")]
	public bool AddInfomer = false;

	[HideInInspector]
	public InteractionInformer informer;


	private void Start()
	{
		// The informer is created only for objects tagged FO with AddInfomer set. It is parented
		// under this transform, so it moves and is destroyed with it.
		if (this.tag == "FO")
		{
			if (AddInfomer)
			{
				var informerPrefab = Resources.Load<GameObject>("InteractionInformer");
				var hold = Instantiate(informerPrefab, this.transform);
				this.informer = hold.GetComponent<InteractionInformer>();
			}
		}
	}


	/// <summary>
	/// The Check methods move an entry by removing it from one dictionary of a pair and adding it
	/// to the other, unless the key is already there.
	/// </summary>
	public EventDataDic satisfiedEvents = new EventDataDic();
	public EventDataDic satisfiedEventsWithRayChecker = new EventDataDic();
	public EventDataDic satisfiedEventsByItem = new EventDataDic();

	public EventDataDic unsatisfiedEvents = new EventDataDic();
	public EventDataDic unsatisfiedEventsWithRayChecker = new EventDataDic();
	public EventDataDic unsatisfiedEventsByItem = new EventDataDic();

	public Dictionary<string, EventResult> eventResult = new Dictionary<string, EventResult>();
	public List<string> volatileCompletedEvnetList = new List<string>();

	public void SetInteraction(EventList events)
	{
		if (events != null)
		{
			GameManager.ChangeCondition += ChangeCondition;
			InventoryManager.ChangeInventoryEvent += WhenItem;

			eventResult = events.eventResult;

			// 초기의 이벤트 상태에 따른 이벤트 리스트 재설정
			foreach (var eventData in events.list)
			{
				// A non-empty useItem wins over isRay, so an item event flagged isRay still goes
				// to the item dictionary. For a duplicate key, the first entry is kept.
				if (eventData.Value.useItem != null && eventData.Value.useItem != "")
				{
					if (!satisfiedEventsByItem.ContainsKey(eventData.Key))
						satisfiedEventsByItem.Add(eventData.Key, eventData.Value);
				}
				else if(eventData.Value.isRay){
					if (!satisfiedEventsWithRayChecker.ContainsKey(eventData.Key))
						satisfiedEventsWithRayChecker.Add(eventData.Key, eventData.Value);
				}
				else
				{
					if (!satisfiedEvents.ContainsKey(eventData.Key))
						satisfiedEvents.Add(eventData.Key, eventData.Value);
				}
			}
			// Every entry starts on the satisfied side. This pass moves those whose conditions
			// fail to the unsatisfied side, so the lists are sorted before any trigger reads them.
			ChangeCondition("");
		}
		else
		{
			Debug.Log("Not Found Data");
		}
	}

	void OnDisable()
	{
		// Coroutines started on this component end when it is disabled, including any EventHandler
		// run still in progress.
		StopAllCoroutines();
	}

	void OnDestroy()
	{
		// The events are static, so without this removal they would keep calling handlers of a
		// destroyed component.
		GameManager.ChangeCondition -= ChangeCondition;
		InventoryManager.ChangeInventoryEvent -= WhenItem;
	}

	public IEnumerator EventOccurByItem(string itemId, CharacterObject talkChar)
	{
		if (satisfiedEventsByItem != null && satisfiedEventsByItem.Count > 0)
		{
			
			// The loop iterates a copy because the event run inside it may raise ChangeCondition,
			// which removes entries from this dictionary mid-enumeration. Every entry whose
			// useItem equals itemId runs in turn.
			foreach (var e in new List<KeyValuePair<string, EventData>>(satisfiedEventsByItem))
			{
				if (e.Value.useItem == itemId)
				{
					yield return StartCoroutine(GameManager.instance.EventHandler(e.Value, e.Key, this, talkChar));

					// With returnDirect set, an attached CharacterObject is turned to face down
					// after the event. Objects without one are left as they are.
					if (e.Value.returnDirect)
					{
						var tempChar = GetComponent<CharacterObject>();
						if(tempChar)
							tempChar.TurnToDirection(Vector2.down);
					}

				}
			}
		}
	}

	public IEnumerator EventOccur(bool isByRay = false, CharacterObject talkChar = null)
	{
		// isByRay true considers only the ray dictionary, and false considers only
		// satisfiedEvents. An empty dictionary runs nothing.
		if (satisfiedEventsWithRayChecker != null && satisfiedEventsWithRayChecker.Count > 0 && isByRay)
		{
			// Only the entry at the last index runs, even when several ray events are satisfied.
			var ed = satisfiedEventsWithRayChecker.Index(satisfiedEventsWithRayChecker.Count - 1, out string key);
			yield return StartCoroutine(GameManager.instance.EventHandler(ed, key, this, talkChar));

			if (ed.returnDirect)
			{
				var tempChar = GetComponent<CharacterObject>();
				if(tempChar)
					tempChar.TurnToDirection(Vector2.down);
			}

		}
		else if (satisfiedEvents != null && satisfiedEvents.Count > 0 && !isByRay)
		{

			var key = "";
			EventData ed = null;
			// The scan runs from the last index down and stops at the first usable entry. An entry
			// with no player and no group requirement is taken at once. One naming a player needs
			// talkChar with that name. One with currentGroupLength N needs talkChar to be a
			// PlayerCharacter whose group has at least N members, and this group test decides the
			// match even after the name test passed. Example: a group length of 3 and a group of 2
			// gives 2 < 3, so the entry is skipped.
			for (int i = satisfiedEvents.Count - 1; i >= 0; i--)
			{
				var isMatch = false;
				ed = satisfiedEvents.Index(i, out key);
				if (ed.currentGroupLength == 0 && (ed.currentPlayer == null || ed.currentPlayer == ""))
				{
					break;
				}
				if (ed.currentPlayer != null && ed.currentPlayer != "")
				{
					isMatch = ed.currentPlayer != null && talkChar && ed.currentPlayer == talkChar.name;
					if (!isMatch)
					{
						key = "";
						continue;
					}
				}
				if (ed.currentGroupLength != 0)
				{
					isMatch = talkChar is PlayerCharacter && !(PlayControllManager.instance.GetMyGroup(talkChar as PlayerCharacter).Count < ed.currentGroupLength);
				}


				if (isMatch)
				{
					break;
				}
				else
				{
					key = "";
					continue;
				}
			}
			// key stays empty when nothing matched, while ed still holds the last entry inspected,
			// so the key test guards both the run and the turn.
			if(key != "")
				yield return StartCoroutine(GameManager.instance.EventHandler(ed, key, this, talkChar));

			if (key != "" && ed.returnDirect)
			{
				var tempChar = GetComponent<CharacterObject>();
				if(tempChar)
					tempChar.TurnToDirection(Vector2.down);
			}
		}
	}

	/// <summary>
	/// Sets the flag, waits for any non-zero raw horizontal or vertical input, then waits two more
	/// seconds before clearing it. It runs no event itself.
	/// </summary>
	public IEnumerator OccurEventByRay()
	{
		recentOccuredEventByRayFlag = true;
		yield return new WaitUntil(() => { return Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0; });
		var lastTime = Time.time;
		yield return new WaitUntil(() => { return (lastTime + 2f) < Time.time; });
		recentOccuredEventByRayFlag = false;
	}

	void ChangeCondition(string completedEvent)
	{
		// The Unity bool check skips a destroyed component that a notification still reaches.
		if (this && this.gameObject != null)
		{
			// Both handlers run the same six passes. First, failing entries leave each satisfied
			// dictionary, then passing entries return from each unsatisfied one. Entries moved out
			// in the first passes meet the same tests again in the later ones, with the same
			// outcome.
			CheckEventListToUnSatisfied(satisfiedEventsWithRayChecker, unsatisfiedEventsWithRayChecker);
			CheckEventListToUnSatisfied(satisfiedEvents, unsatisfiedEvents);
			CheckEventListToUnSatisfied(satisfiedEventsByItem, unsatisfiedEventsByItem);

			CheckEventListToSatisfied(unsatisfiedEventsWithRayChecker, satisfiedEventsWithRayChecker);
			CheckEventListToSatisfied(unsatisfiedEvents, satisfiedEvents);
			CheckEventListToSatisfied(unsatisfiedEventsByItem, satisfiedEventsByItem);
		}
	}

	void WhenItem()
	{
		if (this && this.gameObject != null)
		{
			CheckEventListToUnSatisfied(satisfiedEventsWithRayChecker, unsatisfiedEventsWithRayChecker);
			CheckEventListToUnSatisfied(satisfiedEvents, unsatisfiedEvents);
			CheckEventListToUnSatisfied(satisfiedEventsByItem, unsatisfiedEventsByItem);

			CheckEventListToSatisfied(unsatisfiedEventsWithRayChecker, satisfiedEventsWithRayChecker);
			CheckEventListToSatisfied(unsatisfiedEvents, satisfiedEvents);
			CheckEventListToSatisfied(unsatisfiedEventsByItem, satisfiedEventsByItem);
		}
	}

	/// <summary>
	/// 이벤트의 조건이 충족되지 않은 것들을 eventList에서 unsatisfied로 가지고 갑니다. 
	/// </summary>
	/// <param name="eventList"></param>
	/// <param name="unsatisfiedEventList"></param>
	public void CheckEventListToUnSatisfied(EventDataDic eventList, EventDataDic unsatisfiedEventList)
	{
		// Entries are collected here and moved after the loop, because removing from eventList
		// while enumerating it would throw.
		var tempEvents = new EventDataDic();

		var isSatisfied = true;

		// The six tests run in order, and the first failure sends the entry to tempEvents. Every
		// nEvent key must be in completedEvnets and no unEvent key may be. Each morenEvent key
		// must be present with a count at or above its value, and each lessnEvent key present with
		// a count at or below its value. Every nItem name must be in the inventory and no unItem
		// name may be.
		foreach (var data in eventList)
		{
			isSatisfied = true;

			// nevent 체크
			foreach (var nevent in data.Value.nEvent)
			{
				if (!GameManager.instance.completedEvnets.ContainsKey(nevent))
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
			{
				tempEvents.Add(data.Key, data.Value);
				continue;
			}

			// unevent 체크
			foreach (var unevent in data.Value.unEvent)
			{
				if (GameManager.instance.completedEvnets.ContainsKey(unevent))
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
			{
				tempEvents.Add(data.Key, data.Value);
				continue;
			}

			// moreNEvnet 체크
			foreach (var moreNEvent in data.Value.morenEvent)
			{
				// Example: morenEvent {A: 2} with A completed once gives 1 < 2, so the entry
				// fails. An absent A also fails.
				if (!GameManager.instance.completedEvnets.ContainsKey(moreNEvent.Key))
				{
					isSatisfied = false;
					break;
				}
				else
				{
					if (GameManager.instance.completedEvnets[moreNEvent.Key] < moreNEvent.Value)
					{
						isSatisfied = false;
						break;
					}
				}
			}
			if (!isSatisfied)
			{
				tempEvents.Add(data.Key, data.Value);
				continue;
			}

			// lessNEvnet 체크
			foreach (var lessNEvent in data.Value.lessnEvent)
			{
				// A missing key fails here too, so this bound never passes for an event not yet
				// completed. For {B: 3}, B at 3 passes and B at 4 fails.
				if (!GameManager.instance.completedEvnets.ContainsKey(lessNEvent.Key))
				{
					isSatisfied = false;
					break;
				}
				else
				{
					if (GameManager.instance.completedEvnets[lessNEvent.Key] > lessNEvent.Value)
					{
						isSatisfied = false;
						break;
					}
				}
			}
			if (!isSatisfied)
			{
				tempEvents.Add(data.Key, data.Value);
				continue;
			}

			// nItem 체크
			var hasItem = false;
			// Items match by name, with a full scan of itemSaveDatas for each required name.
			foreach (var nItem in data.Value.nItem)
			{
				hasItem = false;
				foreach (var item in InventoryManager.instance.itemSaveDatas)
				{
					if (item.name == nItem)
						hasItem = true;
				}

				if (!hasItem)
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
			{
				tempEvents.Add(data.Key, data.Value);
				continue;
			}

			// unItem 체크
			hasItem = false;
			// hasItem is only ever set to true here and the first hit breaks out, so any listed
			// unItem held in the inventory fails the entry.
			foreach (var unItem in data.Value.unItem)
			{
				foreach (var item in InventoryManager.instance.itemSaveDatas)
				{
					if (item.name == unItem)
						hasItem = true;
				}

				if (hasItem)
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
			{
				tempEvents.Add(data.Key, data.Value);
				continue;
			}
		}

		foreach (var data in tempEvents)
		{
			eventList.Remove(data.Key);
			if (!unsatisfiedEventList.ContainsKey(data.Key))
				unsatisfiedEventList.Add(data.Key, data.Value);
		}
	}

	/// <summary>
	/// Applies the same six rules as CheckEventListToUnSatisfied. Entries that pass all of them
	/// move to satisfiedEventList, and failing ones stay where they are.
	/// </summary>
	public void CheckEventListToSatisfied(EventDataDic eventList, EventDataDic satisfiedEventList)
	{
		var tempEvents = new EventDataDic();

		var isSatisfied = true;

		foreach (var data in eventList)
		{
			isSatisfied = true;

			// nevent 체크
			foreach (var nevent in data.Value.nEvent)
			{
				if (!GameManager.instance.completedEvnets.ContainsKey(nevent))
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
				continue;

			// unevent 체크
			foreach (var unevent in data.Value.unEvent)
			{
				if (GameManager.instance.completedEvnets.ContainsKey(unevent))
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
				continue;

			// moreNEvnet 체크
			foreach (var moreNEvent in data.Value.morenEvent)
			{
				if (!GameManager.instance.completedEvnets.ContainsKey(moreNEvent.Key))
				{
					isSatisfied = false;
					break;
				}
				else
				{
					if (GameManager.instance.completedEvnets[moreNEvent.Key] < moreNEvent.Value)
					{
						isSatisfied = false;
						break;
					}
				}
			}
			if (!isSatisfied)
				continue;

			// lessNEvnet 체크
			foreach (var lessNEvent in data.Value.lessnEvent)
			{
				if (!GameManager.instance.completedEvnets.ContainsKey(lessNEvent.Key))
				{
					isSatisfied = false;
					break;
				}
				else
				{
					if (GameManager.instance.completedEvnets[lessNEvent.Key] > lessNEvent.Value)
					{
						isSatisfied = false;
						break;
					}
				}
			}
			if (!isSatisfied)
				continue;

			// nItem 체크
			var hasItem = false;
			foreach (var nItem in data.Value.nItem)
			{
				hasItem = false;
				foreach (var item in InventoryManager.instance.itemSaveDatas)
				{
					if (item.name == nItem)
						hasItem = true;
				}

				if (!hasItem)
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
				continue;

			// unItem 체크
			hasItem = false;
			foreach (var unItem in data.Value.unItem)
			{
				foreach (var item in InventoryManager.instance.itemSaveDatas)
				{
					if (item.name == unItem)
						hasItem = true;
				}

				if (hasItem)
				{
					isSatisfied = false;
					break;
				}
			}
			if (!isSatisfied)
				continue;

			// 모든 조건 체크했으면 satisfied
			tempEvents.Add(data.Key, data.Value);
		}

		// Removing first and adding only absent keys leaves each key on one side of the pair.
		foreach (var data in tempEvents)
		{
			eventList.Remove(data.Key);
			if (!satisfiedEventList.ContainsKey(data.Key))
				satisfiedEventList.Add(data.Key, data.Value);
		}
	}
}
