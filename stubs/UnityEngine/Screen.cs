// Stand-in for UnityEngine.Screen (Unity engine): a phone screen in portrait, 640x1136 unless the start sets another size.
namespace UnityEngine
{
	public static class Screen
	{
		// Settable: the stand-in's control surface for the start.
		public static int width = 640;
		public static int height = 1136;
	}
}
