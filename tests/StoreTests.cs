using System;
using System.IO;
using UnityEngine;
using Xunit;

// The gear store and more coins, played from the phone build's scene through the console.
public class StoreTests : EngineTest, IDisposable
{
	void IDisposable.Dispose()
	{
		Load(0, 0, "");
		base.Dispose();
	}

	public StoreTests()
	{
		PopupQueue.clearQueue();
		while (PopupQueue.showingPopup)
			PopupQueue.FireEventPopupRemoved();
	}

	// The phone build (with a build's billing flag; "": the flags only cleared) with that much in the wallet, past its first frame.
	protected static void Load(long coins, int grubs, string build = null)
	{
		foreach (string flag in new[] { "nook", "amazon", "fortumo", "ouya" })
			Scenes.SetBuild(flag, flag == build);
		if (build == "")
			return;
		Engine.Reset();
		GameState.Instance.Coins = coins;
		GameState.Instance.GrubCount = grubs;
		Engine.LoadScene(Scenes.Game);
		Engine.Frame();
	}

	// The console's commands, one a line; what they printed.
	protected static string Play(params string[] commands)
	{
		StringWriter output = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(output);
		new GameConsole().Run(new StringReader(string.Join("\n", commands)), false);
		Console.SetOut(stdout);
		return output.ToString();
	}

	[Fact]
	public void GearIsBoughtWithCoinsAndEquippedAndTooDearCharactersBringInMoreCoins()
	{
		Load(12000, 3);
		string shown = Play("tap OnStorePressed", "tap HikingBoots.Coins", "tap Amelia.Grubs", "tap Store", "screen");
		Assert.Equal(2000, GameState.Instance.Coins);
		Assert.Equal(StoreItem.Gear.HikingBoots, GameState.Instance.GetGearAtIndex(0));
		Assert.Contains("Panel: MoreCoinsPanel", shown);
		Assert.Equal(3, GameState.Instance.GrubCount);
		Assert.False(GameState.Instance.GetBool(GameState.SaveKey.Character1));
		Assert.Contains("  Coins: 2,000", shown);
		Assert.Contains("  HikingBoots.Owned: OWNED", shown);
		Assert.DoesNotContain("HikingBoots.Price", shown);
	}

	[Fact]
	public void APackFailsUnpaidAndOnlyACompletedPurchaseGrantsItsCoins()
	{
		Load(0, 0);
		string shown = Play("tap OnStorePressed", "tap MoreCoins", "wait 0.1", "tap CoinPack1.Buy", "wait 0.1");
		Assert.Contains("purchase of com.f84games.survivalrun.newcoinpack1 failed: not paid", shown);
		Assert.Equal(0, GameState.Instance.Coins);
		GoogleIAB.TestCompletePurchase("com.f84games.survivalrun.newcoinpack1");
		Assert.Equal(75000, GameState.Instance.Coins);
		Assert.Equal(1, GameState.Instance.TotalIAPs);
	}

	[Fact]
	public void EachFacebookLikeRowGrantsItsCoinsOnceAndAWatchedVideoAGrub()
	{
		Load(0, 0);
		string shown = Play("tap OnStorePressed", "screen", "tap MoreCoins", "wait 0.1", "tap LikeSurvivalRun.Buy", "tap LikeSurvivalRun.Buy",
			"tap VungleVideoGrubs.Buy", "tap Store", "screen");
		Assert.Equal(500, GameState.Instance.Coins);
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.Contains("OpenURL: http://game-page.example/", shown);
		Assert.Contains("no dialog answer, active button or script method named 'LikeSurvivalRun.Buy'", shown);
		Assert.Contains("  MoreCoins.Badge: 3", shown);
		Assert.Contains("  MoreCoins.Badge: 2", shown);
	}

	[Fact]
	public void TheCarrierBuildsPayThroughFortumoAndOnlyABilledPaymentCredits()
	{
		Load(0, 0, "fortumo");
		string shown = Play("tap OnStorePressed", "tap MoreCoins", "tap FortumoCoins.Buy", "wait 0.1", "screen");
		Assert.Contains("[Fortumo] payment for YOUR_COIN_PACK_SERVICE_ID failed: not billed", shown);
		Assert.DoesNotContain("CoinPack0.Buy", shown);
		FortumoPay.Fortumo.TestCompletePayment("YOUR_COIN_PACK_SERVICE_ID", "5000");
		Engine.Frame();
		Assert.Equal(5000, GameState.Instance.Coins);

		Load(0, 0, "nook");
		shown = Play("tap OnStorePressed", "tap MoreCoins", "tap Cloner0.Buy", "wait 0.1", "screen");
		Assert.Contains("[Fortumo] payment for COIN CLONER failed: not billed", shown);
		Assert.DoesNotContain("FortumoCoins.Buy", shown);
		Assert.False(GameState.Instance.CoinCounterfeit);
	}

	[Fact]
	public void GamepadFocusMovesThroughTheMoreCoinsRowsAndConfirmsOne()
	{
		Load(0, 0);
		string shown = Play("tap OnStorePressed", "tap MoreCoins", "connect icade", "button Down", "button Down", "button Down", "button Up", "button A");
		Assert.Contains("Gamepad: LikeSurvivalRun (LikeSurvivalRun.Buy)\n", shown.Replace("\r", ""));
		Assert.Contains("Gamepad: VungleVideoGrubs", shown);
		Assert.Equal(500, GameState.Instance.Coins);
		Assert.True(GameState.Instance.LikedF84GamesOnFacebook);
		Assert.EndsWith("Gamepad: VungleVideoGrubs (VungleVideoGrubs.Buy)", shown.Trim());
	}

	[Fact]
	public void AtMostFiveVideoRewardsCountInEighteenHours()
	{
		Load(0, 0);
		VungleManager vungle = VungleManager.instance;
		vungle.setRewardTime(DateTime.Now.AddHours(-19));
		for (int i = 0; i < 4; i++)
			vungle.setRewardTime(DateTime.Now.AddHours(-i));
		Assert.True(vungle.hasAvailableRewards());
		vungle.onVungleView();
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.False(vungle.hasAvailableRewards());
		vungle.onVungleView();
		Assert.Equal(1, GameState.Instance.GrubCount);
	}
}
