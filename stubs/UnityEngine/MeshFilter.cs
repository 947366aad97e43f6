// Stand-in for UnityEngine.MeshFilter (Unity engine): holds an object's mesh (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
	}
}
