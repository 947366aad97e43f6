// Stand-in for UnityEngine.AnimationClip (Unity engine): a named animation with a length and events, no curves.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal List<AnimationEvent> eventList = new List<AnimationEvent>();
		public WrapMode wrapMode;

		// Settable: the stand-in's control surface for the start (a clip made without a length lasts one second).
		public float length { get; set; } = 1f;

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
		}
	}
}
