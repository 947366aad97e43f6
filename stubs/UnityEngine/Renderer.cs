// Stand-in for UnityEngine.Renderer (Unity engine): what draws an object (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class Renderer : Component
	{
	}
}
