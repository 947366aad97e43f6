// Stand-in for F84Vungle (studio wrapper of the Vungle video-ad plug-in): an ad is always there; it "plays" at once and is reported watched to VungleManager.
using UnityEngine;

public static class F84Vungle
{
	public static void start()
	{
	}

	public static void enableLogging()
	{
	}

	public static void allowAutoRotate(bool allow)
	{
	}

	public static bool isAdAvailable()
	{
		return true;
	}

	// The native side messages the VungleManager object: start, view (watched to the end), end.
	public static void playModalAd(bool incentivized)
	{
		Debug.Log("[Vungle] video ad played and watched to the end");
		NativeCallbacks.Later(() =>
		{
			foreach (MonoBehaviour script in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				if (script.GetType().Name == "VungleManager")
				{
					script.SendMessage("onVungleAdStart");
					script.SendMessage("onVungleView");
					script.SendMessage("onVungleAdEnd");
					return;
				}
			}
		});
	}
}
