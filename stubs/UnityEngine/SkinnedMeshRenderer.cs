// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): draws a skinned mesh (nothing is drawn; see Renderer).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
