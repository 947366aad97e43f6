// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule-shaped volume for the trigger tests (see Collider).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		// The capsule's axis: 0 = x, 1 = y, 2 = z.
		public int direction = 1;

		// The capsule (height times the scale along its axis, radius times the largest scale across it) as the world-space box around it.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, axis = Vector3.zero;
				float r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
				axis[direction] = 1f;
				Vector3 end = transform.rotation * axis * Mathf.Max(height * Mathf.Abs(s[direction]) * 0.5f - r, 0f);
				Vector3 reach = new Vector3(Mathf.Abs(end.x), Mathf.Abs(end.y), Mathf.Abs(end.z)) + Vector3.one * r;
				return new Bounds(transform.TransformPoint(center), reach * 2f);
			}
		}
	}
}
