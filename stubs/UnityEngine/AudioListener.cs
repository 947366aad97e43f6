// Stand-in for UnityEngine.AudioListener (Unity engine): hears sounds (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
