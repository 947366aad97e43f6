// Stand-in for UnityEngine.RuntimePlatform (Unity engine): the platforms the game tests for.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}
}
