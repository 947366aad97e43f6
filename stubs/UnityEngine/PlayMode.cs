// Stand-in for UnityEngine.PlayMode (Unity engine): which animations Animation.Play/CrossFade stops.
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}
}
