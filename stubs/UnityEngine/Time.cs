// Stand-in for Unity's Time (only what the game calls): frames of 1/60 s, fixed steps of 0.02 s.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)(StandIn.inFixed ? StandIn.fixedNow : StandIn.now); } }
		public static float deltaTime { get { return StandIn.inFixed ? fixedDeltaTime : timeScale / 60f; } }
		public static float fixedTime { get { return (float)StandIn.fixedNow; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1f;
	}
}
