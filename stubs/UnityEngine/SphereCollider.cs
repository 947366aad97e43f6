// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere-shaped trigger volume (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
	}
}
