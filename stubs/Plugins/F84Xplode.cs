// Stand-in for F84Xplode (studio wrapper of the Xplode cross-promotion plug-in): a promotion request is printed; no overlay ever opens.
using System;
using UnityEngine;

public static class F84Xplode
{
	public static event Action WillOpenForBreakPointEvent { add { } remove { } }
	public static event Action WillCloseForBreakPointEvent { add { } remove { } }
	public static event Action DidFailLoadingForBreakpoint { add { } remove { } }

	public static void PresentPromotion()
	{
		Debug.Log("[Xplode] promotion requested (none shown)");
	}
}
