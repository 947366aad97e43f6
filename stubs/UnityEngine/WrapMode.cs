// Stand-in for UnityEngine.WrapMode (Unity engine): what an animation does at its end (Default and Once stop it).
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}
}
