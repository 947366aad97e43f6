// Stand-in for UnityEngine.WaitForSeconds (Unity engine): a coroutine waits that many seconds of scaled time.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal double until;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}

		internal override bool keepWaiting { get { return Time.now < until - 1e-6; } }
	}
}
