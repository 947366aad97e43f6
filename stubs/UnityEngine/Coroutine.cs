// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine; yielding it waits until it ends.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal YieldInstruction waitingOn;
		internal int lastFrame;
		internal bool done;

		internal Coroutine()
		{
		}

		internal override bool keepWaiting { get { return !done; } }
	}
}
