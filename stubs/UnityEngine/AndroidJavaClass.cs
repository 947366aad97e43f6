// Stand-in for UnityEngine.AndroidJavaClass (Unity engine): there is no Android here, so calls do nothing.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}
	}
}
