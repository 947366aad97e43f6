// Stand-in for UnityEngine.AudioClip (Unity engine): a sound's name and length, no samples.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Settable: the stand-in's control surface for the start (a clip made without a length lasts one second).
		public float length { get; set; } = 1f;
	}
}
