// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing, which does nothing here.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
