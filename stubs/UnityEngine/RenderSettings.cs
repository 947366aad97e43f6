// Stand-in for UnityEngine.RenderSettings (Unity engine): the fog colour is only kept (nothing is drawn).
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color fogColor;
	}
}
