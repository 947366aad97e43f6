// Stand-in for UnityEngine.MeshRenderer (Unity engine): draws a mesh (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
