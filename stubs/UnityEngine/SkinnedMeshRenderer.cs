// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): draws a skinned mesh (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
