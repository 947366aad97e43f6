// Stand-in for UnityEngine.Animation (Unity engine): legacy animation player (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class Animation : Behaviour
	{
	}
}
