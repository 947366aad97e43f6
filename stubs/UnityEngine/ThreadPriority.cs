// Stand-in for UnityEngine.ThreadPriority (Unity engine): background loading priority (no effect here).
namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		Normal = 2
	}
}
