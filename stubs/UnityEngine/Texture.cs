// Stand-in for UnityEngine.Texture (Unity engine): an image's size only, no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}
}
