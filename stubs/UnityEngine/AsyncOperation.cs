// Stand-in for UnityEngine.AsyncOperation (Unity engine): a background load; done once the engine has run it.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }

		internal void Complete()
		{
			isDone = true;
		}

		internal override bool keepWaiting { get { return !isDone; } }
	}
}
