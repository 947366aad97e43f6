// Stand-in for UnityEngine.BoxCollider (Unity engine): a box-shaped volume for the trigger tests (see Collider).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// The box rotated and scaled with the transform, as the world-space box around it.
		public override Bounds bounds
		{
			get { return WorldBox(transform, center, size); }
		}
	}
}
