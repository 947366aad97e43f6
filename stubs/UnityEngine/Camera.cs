// Stand-in for UnityEngine.Camera (Unity engine): a view of the scene (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}
}
