// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule-shaped trigger volume (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
	}
}
