// Stand-in for Unity's Camera (only what the game calls): an orthographic view along +z, 16:9 on a 1920x1080 screen.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float W = 1920, H = 1080;
		public static Camera main
		{
			get { foreach (Camera c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c; return null; }
		}
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5;
		public float aspect { get { return W / H; } }
		public TransparencySortMode transparencySortMode { get; set; }
		public Vector3 transparencySortAxis { get; set; }

		/// <summary>
		/// This ignores the camera's rotation and its orthographic flag, unlike Unity, which
		/// applies the full view and projection.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = p - transform.position;
			return new Vector3(v.x / (2 * orthographicSize * aspect) + 0.5f, v.y / (2 * orthographicSize) + 0.5f, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * W, v.y * H, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x / W - 0.5f) * 2 * orthographicSize * aspect, c.y + (s.y / H - 0.5f) * 2 * orthographicSize, c.z + s.z);
		}
	}
}
