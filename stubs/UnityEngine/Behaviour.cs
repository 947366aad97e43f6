// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled; OnEngineFrame is the per-frame hook of engine components.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				Engine.Refresh(this);
			}
		}

		// Called each frame after the scripts' Update while active and enabled (Animation, AudioSource, ... advance here).
		internal virtual void OnEngineFrame()
		{
		}
	}
}
