// Stand-in for UnityEngine.MeshFilter (Unity engine): holds an object's mesh; it starts with a blank one.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh = new Mesh();

		// This filter's own copy of the mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.instanceOf != this)
					sharedMesh = new Mesh { name = sharedMesh.name + " Instance", bounds = sharedMesh.bounds, instanceOf = this };
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
