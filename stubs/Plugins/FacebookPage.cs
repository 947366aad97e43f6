// Stand-in for the Facebook canvas page (its JavaScript around the web player): it pushes the logged-in player's profile
// to the game, takes the game's Application.ExternalCall calls (printed), sends invites and gift requests, and answers
// Facebook Credits purchases as unsuccessful.
using System;
using UnityEngine;

public static class FacebookPage
{
	// The stand-in's control surface: the page opens the game for this player (a facebook_id of the game server's data):
	// the web player's URLs point at the game server, and the profile is pushed on the next frame.
	public static void Open(string facebookId)
	{
		Engine.BaseUrl = GameServer.Start();
		Engine.OnExternalCall = OnExternalCall;
		NativeCallbacks.Later(() => Send("OnPlayerInfoRetrieved", GameServer.Profile(facebookId)));
	}

	// The page's JavaScript calls Unity's SendMessage on the game's "FacebookManager".
	static void Send(string method, string arg)
	{
		GameObject manager = GameObject.Find("FacebookManager");
		Console.WriteLine("[page] " + method + (manager == null ? ": no FacebookManager in the game" : ""));
		if (manager != null)
			manager.SendMessage(method, arg);
	}

	static void OnExternalCall(string function, object[] args)
	{
		string ids = args.Length > 0 ? Convert.ToString(args[0]) : "";
		switch (function)
		{
		case "requestFacebookCoinPurchase":
			Console.WriteLine("[page] Facebook Credits pay dialog for item " + ids + ": the payment did not go through");
			NativeCallbacks.Later(() => Send("OnCoinPurchaseUnsuccessful", null));
			break;
		case "sendInviteToFriend":
		case "inviteFriendIds":
			Console.WriteLine("[page] Facebook request dialog: invite to Survival Run sent to " + ids);
			break;
		case "sendInvitesViaMultiFriendSelector":
			Console.WriteLine("[page] Facebook multi-friend selector: invites sent");
			break;
		case "sendGiftsToFriendIds":
			GameServer.SendGifts(GameServer.Session, ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			Console.WriteLine("[page] Facebook request dialog: a supply drop gift sent to " + ids);
			break;
		}
	}
}
