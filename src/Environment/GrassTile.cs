/*
 * Hides characters while they move through grass tiles. After waiting one fixed-update step, Start
 * puts the tile on the HideTile layer and linecasts one unit in each of the four directions to
 * record which neighbours are also grass tiles. Hide is called with a moving object and its
 * direction. It claims the tile for the first object heading toward its centre and calls Enter. It
 * releases the tile through Exit when that object moves back out.
 */
using System.Collections;
using System.Collections.Generic;
using Hellmade.Sound;
using UnityEngine;

public class GrassTile : MonoBehaviour
{
	bool leftSameSound = false;
	bool rightSameSound = false;
	bool upSameSound = false;
	bool downSameSound = false;

	bool isEnter = false;

	public FieldObject myFo;
	public GameObject ObjectOnTile;
	LayerMask lmGrassTile; 

	IEnumerator Start()
	{
		yield return new WaitForFixedUpdate();

		myFo = GetComponentInParent<FieldObject>();

		gameObject.layer = LayerMask.NameToLayer("HideTile");
		// The mask holds only the HideTile bit, so the linecasts ignore every other layer; if that
		// layer were 8, the mask would be 256.
		lmGrassTile += 1 << LayerMask.NameToLayer("HideTile");

		RaycastHit hit;
		Physics.Linecast(transform.position, transform.position + Vector3.left, out hit, lmGrassTile);
		// Nothing was hit when the collider is null, and the flag then stays false.
		if (hit.collider)
		{
			Debug.Log("Hide " + name + "// " + hit.collider.name);
			if (hit.collider.GetComponent<GrassTile>())
			{
				leftSameSound = true;
			}
		}

		Physics.Linecast(transform.position, transform.position + Vector3.right, out hit, lmGrassTile);
		if (hit.collider && hit.collider.GetComponent<GrassTile>())
		{
			rightSameSound = true;
		}

		Physics.Linecast(transform.position, transform.position + Vector3.up, out hit, lmGrassTile);
		if (hit.collider && hit.collider.GetComponent<GrassTile>())
		{
			upSameSound = true;
		}

		Physics.Linecast(transform.position, transform.position + Vector3.down, out hit, lmGrassTile);
		if (hit.collider && hit.collider.GetComponent<GrassTile>())
		{
			downSameSound = true;
		}

	}



	/// <summary>
	/// An object within 0.01 units of the centre counts as fully on the tile, and only the object
	/// that claimed the tile gets Arrival.
	/// </summary>
	public void Hide(GameObject RayHitColliderObj, Vector3 moveDirect)
	{
		// 완전 밟음
		if (Vector2.Distance(transform.position, RayHitColliderObj.transform.position) < 0.01f)
		{
			if (ObjectOnTile == RayHitColliderObj)
			{
				Arrival(RayHitColliderObj, moveDirect);
			}
		}
		else
		{
			if (!isEnter && ObjectOnTile == null)
			{
				// 대기 중인 오브젝트가 아무도 없으면 먼저온 순서대로 오브젝트 지정
				// 타일과 오브젝트 위치에 따라
				if (((transform.position.x - RayHitColliderObj.transform.position.x > 0) && moveDirect.x > 0) || ((transform.position.x - RayHitColliderObj.transform.position.x < 0) && moveDirect.x < 0) || ((transform.position.y - RayHitColliderObj.transform.position.y > 0) && moveDirect.y > 0) || ((transform.position.y - RayHitColliderObj.transform.position.y < 0) && moveDirect.y < 0))
				{
					ObjectOnTile = RayHitColliderObj;
					isEnter = true;
					Enter(RayHitColliderObj, moveDirect);
					return;
				}
			}
			if (isEnter)
			{
				// 들어간 타일에서 반대방향으로 오브젝트가 움직이면
				if ((transform.position.x - RayHitColliderObj.transform.position.x > 0 && -moveDirect.x > 0) || (transform.position.x - RayHitColliderObj.transform.position.x < 0 && -moveDirect.x < 0) || (transform.position.y - RayHitColliderObj.transform.position.y > 0 && -moveDirect.y > 0) || (transform.position.y - RayHitColliderObj.transform.position.y < 0 && -moveDirect.y < 0))
				{
					ObjectOnTile = null;
					isEnter = false;
					Exit(RayHitColliderObj, moveDirect);
				}
			}
		}

	}

	public void Enter(GameObject obj, Vector3 moveDirect)
	{
		if (obj.GetComponentInParent<CharacterObject>())
		{
			obj.gameObject.layer = LayerMask.NameToLayer("HiddenPlayerBlock");
			obj.GetComponentInParent<CharacterObject>().isInGrass = true;
		}

		Debug.Log("Grass Enter " + obj);
	}

	public void Exit(GameObject obj, Vector3 moveDirect)
	{
		Debug.Log("Grass Exit " + obj + obj.GetComponentInParent<CharacterObject>());

		// The character stays hidden when the tile it is heading into is also grass, for example
		// moving right with rightSameSound set.
		if (moveDirect.x > 0 && !rightSameSound || (moveDirect.x < 0 && !leftSameSound) || moveDirect.y > 0 && !upSameSound || moveDirect.y < 0 && !downSameSound)
		{
			obj.gameObject.layer = LayerMask.NameToLayer("PlayerBlock");
			obj.GetComponentInParent<CharacterObject>().isInGrass = false;
		}
	}

	public void Arrival(GameObject obj, Vector3 moveDirect)
	{
		Debug.Log("Grass Arrival " + obj + obj.GetComponentInParent<CharacterObject>());
	}

}

/// <summary>
/// Pairs an Audio with a name, serializable so it can be edited in the inspector.
/// </summary>
[System.Serializable]
public class TileSound
{
	[SerializeField]
	public Audio sound;
	public string name;
}
