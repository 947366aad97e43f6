// Stand-in for UnityEngine.AnimationState (Unity engine): one clip's playback in an Animation (time, speed, weight, layer).
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationState
	{
		internal string stateName = "";
		internal AnimationClip stateClip;
		internal float stateTime;
		internal float stateSpeed = 1f;
		internal float stateWeight = 1f;
		internal int stateLayer;
		/// <summary>
		/// Unity exposes this as the public AnimationState.enabled property; this stub has no such
		/// property, only this internal flag.
		/// </summary>
		internal bool playing;
		internal WrapMode mode;

		public AnimationClip clip { get { return stateClip; } }
		public float length { get { return stateClip != null ? stateClip.length : 0f; } }
		public float time { get { return stateTime; } set { stateTime = value; } }
		public float speed { get { return stateSpeed; } set { stateSpeed = value; } }
		public float weight { get { return stateWeight; } set { stateWeight = value; } }
		public int layer { get { return stateLayer; } set { stateLayer = value; } }
		public WrapMode wrapMode { get { return mode; } set { mode = value; } }

		public float normalizedTime
		{
			get { return length > 0f ? stateTime / length : 0f; }
			set { stateTime = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? stateSpeed / length : 0f; }
			set { stateSpeed = value * length; }
		}
	}
}
