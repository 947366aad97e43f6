// Stand-in for UnityEngine.YieldInstruction (Unity engine): what a coroutine may wait on; it resumes once keepWaiting is false.
namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual bool keepWaiting { get { return false; } }
	}
}
