// Stand-in for UnityEngine.Mesh (Unity engine): a mesh's bounds only, no vertices; a blank mesh is a unit cube.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}
}
