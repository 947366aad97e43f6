// Stand-in for UnityEngine.AudioListener (Unity engine): hears sounds; only the master volume is kept (there is no sound).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;

		static AudioListener()
		{
			Engine.OnReset += () => volume = 1f;
		}
	}
}
