// Stand-in for UnityEngine.AssetBundle (Unity engine): a downloaded bundle; its scene loads by name through the registered scene builders.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
	}
}
