// Stand-in for UnityEngine.MeshRenderer (Unity engine): draws a mesh (nothing is drawn; see Renderer).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
