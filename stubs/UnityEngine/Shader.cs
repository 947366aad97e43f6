// Stand-in for UnityEngine.Shader (Unity engine): a shader known by its name; Find always finds one.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}
}
