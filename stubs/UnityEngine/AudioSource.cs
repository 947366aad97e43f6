// Stand-in for UnityEngine.AudioSource (Unity engine): plays sounds (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
	}
}
