// Stand-in for Unity's 3D Collider, BoxCollider, Rigidbody and Collision (only what the game calls; boxes are world axis-aligned).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Bounds WorldBox() { return new Bounds(transform.position, Vector3.zero); }
		// What queries and triggers may see: live, enabled, on an active object.
		internal bool Usable { get { return this && enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds WorldBox()
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z),
				new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}
}
