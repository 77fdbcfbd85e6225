// Stand-in for the rest of Unity the game calls (Cursor, NavMeshAgent): records the values set.
namespace UnityEngine
{
	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public enum CursorLockMode { None, Locked, Confined }
}

namespace UnityEngine.AI
{
	// Records the destination asked for; nothing walks.
	public class NavMeshAgent : Behaviour
	{
		public Vector3 destination { get; set; }
		public bool SetDestination(Vector3 target) { destination = target; return true; }
	}
}
