// Stand-in for Unity's 3D Physics queries and trigger messages (only what the game calls), on world axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		// As in Unity: the Rigidbody's transform when there is one, else the collider's.
		public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// Entry (t0) and exit (t1) distances of a ray through a box over its first `dims` axes; false when it misses the box's line.
		internal static bool Slab(Vector3 o, Vector3 d, Bounds b, int dims, out float t0, out float t1, out int axis)
		{
			float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z };
			Vector3 mn = b.min, mx = b.max;
			float[] Mn = { mn.x, mn.y, mn.z }, Mx = { mx.x, mx.y, mx.z };
			t0 = float.NegativeInfinity; t1 = float.PositiveInfinity; axis = -1;
			for (int i = 0; i < dims; i++)
			{
				if (Math.Abs(D[i]) < 1E-09f) { if (O[i] < Mn[i] || O[i] > Mx[i]) return false; continue; }
				float a = (Mn[i] - O[i]) / D[i], c = (Mx[i] - O[i]) / D[i];
				if (a > c) { float s = a; a = c; c = s; }
				if (a > t0) { t0 = a; axis = i; }
				if (c < t1) t1 = c;
			}
			return t0 <= t1;
		}

		internal static Vector3 Normal(Vector3 d, int axis)
		{
			Vector3 n = Vector3.zero;
			if (axis == 0) n.x = -Math.Sign(d.x); else if (axis == 1) n.y = -Math.Sign(d.y); else if (axis == 2) n.z = -Math.Sign(d.z);
			return n;
		}

		static IEnumerable<Collider> Live(int layerMask)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.Usable && (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		// As in Unity, a ray does not see a box that holds its origin.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = direction.normalized;
			var hits = new List<RaycastHit>();
			if (d == Vector3.zero) return hits.ToArray();
			foreach (Collider c in Live(layerMask))
			{
				if (Slab(origin, d, c.WorldBox(), 3, out float t0, out float t1, out int axis) && t0 >= 0 && t0 <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = t0, point = origin + d * t0, normal = Normal(d, axis) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			return Linecast(start, end, out RaycastHit hit, layerMask);
		}

		// The box (orientation ignored) swept along direction; boxes it already overlaps are reported at distance 0.
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
		{
			Vector3 d = direction.normalized;
			var hits = new List<RaycastHit>();
			foreach (Collider c in Live(layerMask))
			{
				Bounds b = c.WorldBox();
				b.size += halfExtents * 2;
				Vector3 e = b.extents, off = center - b.center;
				if (Math.Abs(off.x) < e.x && Math.Abs(off.y) < e.y && Math.Abs(off.z) < e.z)
					hits.Add(new RaycastHit { collider = c, distance = 0, point = Vector3.zero, normal = -d });
				else if (d != Vector3.zero && Slab(center, d, b, 3, out float t0, out float t1, out int axis) && t0 >= 0 && t0 <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = t0, point = center + d * t0, normal = Normal(d, axis) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = BoxCastAll(center, halfExtents, direction, orientation, maxDistance, layerMask);
			int n = Math.Min(hits.Length, results.Length);
			Array.Copy(hits, results, n);
			return n;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Live(layerMask).Where(c =>
			{
				Bounds b = c.WorldBox();
				Vector3 p = Vector3.Max(b.min, Vector3.Min(b.max, position));
				return (p - position).sqrMagnitude <= radius * radius;
			}).ToArray();
		}

		// The project's layer collision matrix (Physics settings): layer pairs that send each other no trigger messages.
		internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		public static void IgnoreLayerCollision(int layer1, int layer2) { ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }

		// Trigger pairs touching at the last fixed step (3D and 2D alike), in collider creation order.
		static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();

		// Called by the frame loop after each fixed step: OnTriggerEnter/Stay/Exit(2D) for a trigger overlapping another
		// collider when either has a Rigidbody (2D: Rigidbody2D). A collider disabled, deactivated or destroyed leaves
		// its pairs without an Exit, as in Unity.
		internal static void StandInFixedStep()
		{
			var all = new List<(Component c, bool trig, Component rb, Bounds b, bool flat)>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.Usable) all.Add((c, c.isTrigger, c.attachedRigidbody, c.WorldBox(), false));
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) if (c.Usable) all.Add((c, c.isTrigger, c.attachedRigidbody, c.WorldBox(), true));
			var now = new HashSet<(Component, Component)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					var a = all[i]; var b = all[j];
					if (a.flat != b.flat || !(a.trig || b.trig) || (a.rb == null && b.rb == null) || a.rb == b.rb
						|| ignoredLayers.Contains((Math.Min(a.c.gameObject.layer, b.c.gameObject.layer), Math.Max(a.c.gameObject.layer, b.c.gameObject.layer)))) continue;
					Vector3 off = a.b.center - b.b.center, e = a.b.extents + b.b.extents;
					if (!(Math.Abs(off.x) < e.x && Math.Abs(off.y) < e.y && (a.flat || Math.Abs(off.z) < e.z))) continue;
					var key = (a.c, b.c);
					now.Add(key);
					string m = touching.Contains(key) ? "Stay" : "Enter";
					Send(a.c, a.rb, b.c, m);
					Send(b.c, b.rb, a.c, m);
				}
			var live = new HashSet<Component>(all.Select(x => x.c));
			foreach (var key in touching)
				if (!now.Contains(key) && live.Contains(key.Item1) && live.Contains(key.Item2))
				{
					Send(key.Item1, all.First(x => x.c == key.Item1).rb, key.Item2, "Exit");
					Send(key.Item2, all.First(x => x.c == key.Item2).rb, key.Item1, "Exit");
				}
			touching = now;
		}

		// The message goes to the collider's object and to its Rigidbody's object when that is another one.
		static void Send(Component self, Component rb, Component other, string what)
		{
			string name = "OnTrigger" + what + (self is Collider2D ? "2D" : "");
			self.gameObject.SendMessage(name, other, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(name, other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
