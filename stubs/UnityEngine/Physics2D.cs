// Stand-in for Unity's 2D physics (only what the game calls): queries on BoxCollider2D boxes in the xy plane.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual Bounds WorldBox() { return new Bounds(transform.position, Vector3.zero); }
		internal bool Usable { get { return this && enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Bounds WorldBox()
		{
			Vector3 s = transform.lossyScale;
			// The box ignores the transform's rotation and stays axis-aligned, unlike Unity's
			// BoxCollider2D, which turns with its object.
			return new Bounds((Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
		}
	}

	/// <summary>
	/// Empty body: no simulation moves these bodies under gravity or forces, unlike Unity's
	/// Rigidbody2D.
	/// </summary>
	public class Rigidbody2D : Component { }
	public class TargetJoint2D : Behaviour { public Vector2 target { get; set; } }
	public class PointEffector2D : Behaviour { }

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// Unlike 3D, a collider holding the start point is hit at distance 0.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector2 d = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.Usable || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (!Physics.Slab(origin, d, c.WorldBox(), 2, out float t0, out float t1, out int axis) || t1 < 0 || t0 > distance) continue;
				if (t0 < 0) hits.Add(new RaycastHit2D { collider = c, point = origin, normal = -d, distance = 0 });
				else hits.Add(new RaycastHit2D { collider = c, point = origin + d * t0, normal = Physics.Normal(d, axis), distance = t0 });
			}
			return hits.OrderBy(h => h.distance).FirstOrDefault();
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}
	}
}
