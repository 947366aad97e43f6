// Stand-in for UnityEngine.MeshFilter (Unity engine): holds an object's mesh; it starts with a blank one.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh = new Mesh();
	}
}
