// Stand-in for UnityEngine.Rigidbody (Unity engine): marks a body for trigger tests (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
