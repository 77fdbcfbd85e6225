/*
 * Builds, for each of four directions, a row of parallel line segments around the object and
 * reports which player characters they hit. Set must run first: it fills the four lists, picks the
 * active one and sets the layer mask. ChangeDirect swaps the active list. Check casts the middle
 * segment, then those on each side whose start point is reachable from the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public class RayData
{
	public Vector2 start;
	public Vector2 end;

	public RayData(Vector2 _start, Vector2 _end)
	{
		start = _start;
		end = _end;
	}
}

public class RayChecker : MonoBehaviour
{
	public List<RayData> rays = new List<RayData>();
	public List<RayData> raysDown = new List<RayData>();
	public List<RayData> raysUp = new List<RayData>();
	public List<RayData> raysLeft = new List<RayData>();
	public List<RayData> raysRight = new List<RayData>();

	int width;
	int height;
	int middle;

	LayerMask layerMask;
	protected List<PlayerCharacter> hitPlayers = new List<PlayerCharacter>();

	/// <summary>
	/// Ray i is offset across the direction by i - width/2, and each ray is height long. Example:
	/// width 5 gives offsets -2 to 2 and middle 2, while width 4 gives offsets -2 to 1.
	/// </summary>
	public void Set(int _width, int _height, Vector2 direct, bool isCkeckAll)
	{
		width = _width;
		height = _height;
		middle = width / 2;
		for (int i = 0; i < width; i++)
		{
			var startDown = new Vector2(i - (width / 2), 0);
			var endDown = new Vector2(i - (width / 2), -height);

			var startUp = new Vector2(i - (width / 2), 0);
			var endUp = new Vector2(i - (width / 2), height);

			var startLeft = new Vector2(0, i - (width / 2));
			var endLeft = new Vector2(-height, i - (width / 2));

			var startRight = new Vector2(0, i - (width / 2));
			var endRight = new Vector2(height, i - (width / 2));

			raysDown.Add(new RayData(startDown, endDown));
			raysUp.Add(new RayData(startUp, endUp));
			raysLeft.Add(new RayData(startLeft, endLeft));
			raysRight.Add(new RayData(startRight, endRight));
		}

		// Any direction other than up, left or right, including non-unit vectors, selects the down
		// rays.
		if (direct == Vector2.up)
			rays = raysUp;
		else if (direct == Vector2.left)
			rays = raysLeft;
		else if (direct == Vector2.right)
			rays = raysRight;
		else
			rays = raysDown;

		
		layerMask += 1 << LayerMask.NameToLayer("VisualBlock");
		layerMask += 1 << LayerMask.NameToLayer("PlayerBlock");
	}
	
	/// <summary>
	/// Unlike Set, an unmatched direction here leaves the current rays unchanged.
	/// </summary>
	public void ChangeDirect(Vector2 direct){
		if (direct == Vector2.up)
			rays = raysUp;
		else if (direct == Vector2.down)
			rays = raysDown;
		else if (direct == Vector2.left)
			rays = raysLeft;
		else if (direct == Vector2.right)
			rays = raysRight;
	}

	public virtual List<PlayerCharacter> Check()
	{
		hitPlayers.Clear();

		var p = CheckLineCast(rays[middle]);

		if(p) hitPlayers.Add(p);

		RaycastHit hit;

		// A side ray is cast only when the line from the object to that ray's start hits nothing
		// or a Player-tagged collider, so a wall between the object and an offset ray hides that
		// ray.
		for(int i = middle - 1; i >= 0; i--){
			Physics.Linecast(transform.position, transform.position + (Vector3)rays[i].start, out hit, layerMask);
			if (hit.collider == null || hit.collider.tag == "Player")
			{
				p = CheckLineCast(rays[i]);
				if(p) hitPlayers.Add(p);
			}
		}

		for(int i = middle + 1; i < width; i++){
			Physics.Linecast(transform.position, transform.position + (Vector3)rays[i].start, out hit, layerMask);
			if (hit.collider == null || hit.collider.tag == "Player")
			{
				p = CheckLineCast(rays[i]);
				if(p) hitPlayers.Add(p);
			}
		}

		return hitPlayers;
	}

	protected virtual PlayerCharacter CheckLineCast(RayData checker)
	{
		RaycastHit hit;
		// Positions are converted to Vector2, which drops the object's z. The method returns the
		// PlayerCharacter above the Player-tagged collider that was hit, or null.
		Physics.Linecast((Vector2)transform.position + checker.start, (Vector2)transform.position + checker.end, out hit, layerMask);
		Debug.DrawRay((Vector2)transform.position + checker.start, checker.end - checker.start, Color.blue);
		if (hit.collider != null && hit.collider.tag == "Player")
		{
			return hit.collider.GetComponentInParent<PlayerCharacter>();
		}

		return null;
	}
}
