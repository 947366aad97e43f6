// Stand-in for F84AppKey (studio App Key unlock plug-in): there is no App Key; the access check always refuses.
using System;
using UnityEngine;

public static class F84AppKey
{
	static bool checkedAccess;

	public static event Action<bool> onAccessChecked;

	static F84AppKey()
	{
		Engine.OnReset += () => checkedAccess = false;
	}

	// The first question starts the check, which refuses access and says so once, on the next frame, through onAccessChecked(false).
	public static bool hasAppKey()
	{
		if (!checkedAccess)
		{
			checkedAccess = true;
			NativeCallbacks.Later(() =>
			{
				Debug.Log("[App Key] access refused");
				onAccessChecked?.Invoke(false);
			});
		}
		return false;
	}
}
