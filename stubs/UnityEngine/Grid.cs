// Stand-in for Unity's Grid (only what the game calls: it marks a scene's tile grid).
namespace UnityEngine
{
	public class Grid : Behaviour { }
}
