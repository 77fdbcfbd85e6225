// Stand-in for Unity's Gizmos (only what the game calls; nothing is drawn).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
