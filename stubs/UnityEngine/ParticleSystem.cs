// Stand-in for UnityEngine.ParticleSystem (Unity engine): particle effects (placeholder; filled by the components piece).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
	}
}
