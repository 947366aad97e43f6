// Stand-in for F84WebView and F84Utilities (studio native-helper plug-ins): opened URLs are printed; only http(s) URLs can be opened.
using System;
using UnityEngine;

public static class F84WebView
{
	public static void ShowURL(string url)
	{
		Debug.Log("[web view] " + url);
	}
}

public static class F84Utilities
{
	public static bool CanOpenURL(string url)
	{
		bool can = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
		Debug.Log("[utilities] can open " + url + ": " + (can ? "yes" : "no"));
		return can;
	}
}
