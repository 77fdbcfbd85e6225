/*
 * Fires an InteractionObject's non-ray events when the local player's character walks into this
 * tile's trigger. Start gets or adds the InteractionObject. For tiles that work at game start,
 * Start also keeps the collider off until loading ends and a satisfied event exists.
 * OnTriggerEnter then filters by collider and player before starting Event.
 */
using System.Collections;
using System.Collections.Generic;
using Hellmade.Sound;
using UnityEngine;


public class TileInterction : MonoBehaviour
{
	private InteractionObject myInteraction;

	public bool isOne;
	
	/// 이벤트 강행 혹은 완전 자동 처리시 해당 타일의 충돌체를 무시하고 이벤트 작동하도록 만들어주는 변수
	public bool IgnoreEvent;

	protected bool endFlag = false;
	public bool CanWorkAtGameStart = true;
	
	protected Collider myCollider;

	IEnumerator Start()
	{
		// The assignment inside the test relies on Unity's object-to-bool conversion, so a missing
		// component is added rather than left null.
		if (!(myInteraction = GetComponent<InteractionObject>()))
			myInteraction = gameObject.AddComponent<InteractionObject>();

		myCollider = GetComponent<Collider>();

		if (CanWorkAtGameStart)
		{
			myCollider.enabled = false;
			yield return new WaitWhile(() => { return SaveManager.instance.isLoaded; });
			while (true)
			{
				// This is polled once per physics step, and the collider stays disabled until one
				// of the two satisfied lists has an entry.
				if ((myInteraction.satisfiedEvents != null && myInteraction.satisfiedEvents.Count > 0) || (myInteraction.satisfiedEventsWithRayChecker != null && myInteraction.satisfiedEventsWithRayChecker.Count > 0))
				{
					break;
				}
				yield return new WaitForFixedUpdate();
			}
			myCollider.enabled = true;
		}
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		// 해당 상황이라면 리턴합니다. 
		// 해당 타일이 활성화된 상태가 아니거나, 현재 이벤트 중(GameManager.instance.isEVT == true) 이거나, 세이브를 로드한 상태라면
		if (endFlag || (GameManager.instance.GetEVTFlag() && !IgnoreEvent) || SaveManager.instance.isLoaded)
			return;

		if (other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock") && other.gameObject.tag == "Player")
		{
			var player = other.gameObject.GetComponentInParent<PlayerCharacter>();

			if (player.MyPlayerNumber == PlayControllManager.instance.PlayerNumber)
			{
				if (player.isArrival || CanWorkAtGameStart || (GameManager.instance.GetEVTFlag() && IgnoreEvent))
				{
					if ((myInteraction.satisfiedEvents != null && myInteraction.satisfiedEvents.Count > 0) || (myInteraction.satisfiedEventsWithRayChecker != null && myInteraction.satisfiedEventsWithRayChecker.Count > 0))
					{
						// This is cleared after the first firing, so later entries need
						// player.isArrival or the IgnoreEvent override to pass the check above.
						// With isOne set, no later entry fires at all.
						CanWorkAtGameStart = false;

						if (isOne)
						{
							endFlag = true;
							myCollider.enabled = false;
						}

						Debug.Log("trigger enter " + other);
						StartCoroutine(Event(player));
					}
				}
			}
		}
	}

	protected virtual IEnumerator Event(CharacterObject currPlayer)
	{
		yield return StartCoroutine(myInteraction.EventOccur(false, currPlayer));
	}
}
