// Stand-in for UnityEngine.Rigidbody (Unity engine): makes its colliders (and its children's) take part in the trigger
// tests; its settings are stored values only (there are no physics dynamics).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		bool sleeping;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;

		public bool IsSleeping()
		{
			return sleeping;
		}

		public void WakeUp()
		{
			sleeping = false;
		}
	}
}
