// Stand-in for UnityEngine.Collider (Unity engine): a trigger volume (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class Collider : Component
	{
		// Called each fixed step after FixedUpdate: sends OnTriggerEnter/Stay/Exit.
		internal static void TestTriggers()
		{
		}
	}
}
