// Stand-in for F84Twitter and F84RateOurApp (studio native-dialog plug-ins): the tweet sheet and the rate-this-app question are printed and answered by the console's `tap`.
using System;

public static class F84Twitter
{
	public static event Action TweetDone;
	public static event Action TweetCancelled;

	public static bool IsTwitterAvailable()
	{
		return true;
	}

	public static void ShowTweetSheet(string text)
	{
		NativeDialog.Show("Tweet: " + text, answer =>
		{
			if (answer == "Send")
				TweetDone?.Invoke();
			else
				TweetCancelled?.Invoke();
		}, "Send", "Cancel");
	}
}

public static class F84RateOurApp
{
	public static event Action RatedYes;
	public static event Action RatedNo;
	public static event Action RatedLater;

	public static void Show(string appName)
	{
		NativeDialog.Show("Would you like to rate " + appName + "?", answer =>
		{
			if (answer == "Yes")
				RatedYes?.Invoke();
			else if (answer == "No")
				RatedNo?.Invoke();
			else
				RatedLater?.Invoke();
		}, "Yes", "No", "Later");
	}
}
