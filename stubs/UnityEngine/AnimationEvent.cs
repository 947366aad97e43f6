// Stand-in for UnityEngine.AnimationEvent (Unity engine): a message (function name, with at most one of the parameters)
// that an animation clip sends to its object when its time passes.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}
}
