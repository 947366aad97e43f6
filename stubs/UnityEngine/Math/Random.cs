// Stand-in for UnityEngine.Random (Unity engine): seeded pseudo-random numbers over System.Random.
namespace UnityEngine
{
	public sealed class Random
	{
		static int s = System.Environment.TickCount;
		/// <summary>
		/// Seeds yield other sequences than Unity's Xorshift128 generator does.
		/// </summary>
		static System.Random rng = new System.Random(s);

		public static int seed { get { return s; } set { s = value; rng = new System.Random(value); } }
		public static float value { get { return rng.Next(0x1000001) / 16777216f; } }
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
