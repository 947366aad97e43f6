// Stand-in for UnityEngine.Animation (Unity engine): legacy animation player. Named states with a length advance each
// frame by Time.deltaTime * speed (no curves are sampled) and send their clip's events to the object as they pass them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		// The default clip, played by Play() and, when playAutomatically is set, on enable.
		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.stateName == name); }
		}

		// A state named newName for the clip (replacing one of that name): how the start gives an object its clips.
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.stateName == newName);
			states.Add(new AnimationState { stateName = newName, stateClip = clip, mode = clip.wrapMode });
		}

		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Plays the state at full weight from its current time, stopping (and rewinding) the others of its layer, or all.
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return false;
			foreach (AnimationState s in states)
				if (s != state && (mode == PlayMode.StopAll || s.stateLayer == state.stateLayer))
					Rewind(s);
			state.playing = true;
			state.stateWeight = 1f;
			return true;
		}

		// No fading: the change is made at once.
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			Play(animation, mode);
		}

		// Plays the state at the target weight beside the others.
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return;
			state.playing = true;
			state.stateWeight = targetWeight;
		}

		public void Stop()
		{
			states.ForEach(Rewind);
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
				Rewind(state);
		}

		AnimationState Find(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
			return state;
		}

		static void Rewind(AnimationState state)
		{
			state.playing = false;
			state.stateTime = 0f;
		}

		void OnEnable()
		{
			if (playAutomatically && clip != null)
				Play();
		}

		// Each frame: the playing states advance; the events whose times they pass (once per pass through the clip) go out
		// afterwards. A looping state wraps; another stops and rewinds at its end (ClampForever keeps going).
		internal override void OnEngineFrame()
		{
			List<AnimationEvent> due = new List<AnimationEvent>();
			foreach (AnimationState s in states)
				if (s.playing)
					Advance(s, Time.deltaTime * s.stateSpeed, due);
			foreach (AnimationEvent e in due)
				Fire(e);
		}

		static void Advance(AnimationState s, float step, List<AnimationEvent> due)
		{
			float length = s.length;
			bool loop = s.mode == WrapMode.Loop && length > 0f;
			float from = loop ? Mathf.Repeat(s.stateTime, length) : s.stateTime, to = from + step;
			bool ends = !loop && s.mode != WrapMode.ClampForever && step > 0f && to >= length;
			if (s.stateClip != null && s.stateWeight > 0f && step > 0f)
				for (float a = from, b = to; ; a = 0f, b -= length)
				{
					foreach (AnimationEvent e in s.stateClip.eventList)
						if (e.time >= a && (e.time < b || ends && e.time <= length) && (!loop || e.time < length))
							due.Add(e);
					if (!loop || b < length)
						break;
				}
			if (loop)
				s.stateTime = Mathf.Repeat(to, length);
			else if (ends)
				Rewind(s);
			else
				s.stateTime = to;
		}

		// To every script of the object, with the event's parameter (whichever one is set) when there is one.
		void Fire(AnimationEvent e)
		{
			if (!this || !gameObject.activeInHierarchy)
				return;
			object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter : !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter
				: e.floatParameter != 0f ? e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : null;
			bool received = false;
			foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
				received |= Engine.Message(c, e.functionName, arg, arg != null);
			if (!received)
				Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
		}
	}
}
