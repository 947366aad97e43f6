// Stand-in for UnityEngine.Renderer (Unity engine): an object's materials and bounds; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool isEnabled = true;
		// A renderer starts with one blank material, as a renderer in a scene has one.
		Material[] shared = { new Material() };

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); }
		}

		// This renderer's own copy of its first material, made on first use (and after another material is set).
		public Material material
		{
			get { return shared.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; }
		}

		Material Own(int i)
		{
			if (shared[i] != null && shared[i].instanceOf != this)
			{
				shared[i] = new Material(shared[i]);
				shared[i].name += " (Instance)";
				shared[i].instanceOf = this;
			}
			return shared[i];
		}

		// The mesh's bounds (a unit cube without a MeshFilter) through the transform, as a world-space box.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Collider.WorldBox(transform, local.center, local.size);
			}
		}
	}
}
