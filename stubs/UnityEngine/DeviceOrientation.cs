// Stand-in for UnityEngine.DeviceOrientation (Unity engine): the phone is held in portrait.
namespace UnityEngine
{
	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2
	}
}
