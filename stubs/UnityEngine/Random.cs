// Stand-in for Unity's Random (only what the game calls).
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		// int: max excluded (as in Unity, (max, min] when max < min); float: both ends included.
		public static int Range(int min, int max) { return min <= max ? rng.Next(min, max) : rng.Next(max + 1, min + 1); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
