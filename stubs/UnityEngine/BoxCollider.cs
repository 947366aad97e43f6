// Stand-in for UnityEngine.BoxCollider (Unity engine): a box-shaped trigger volume (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
	}
}
