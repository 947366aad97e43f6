/*
 * Plays the store, more-coins panel, billing builds, video rewards, flash sales, daily rewards and
 * supply drops through the console on the game scene. Load resets the engine, turns on at most one
 * billing build flag, fills the wallet, loads the scene and runs one frame. The constructor
 * shortens flash sales to two seconds. Dispose restores that length and clears every flag before
 * the base cleanup, so later tests see the usual build. Tests then type taps and button presses
 * and check GameState and the screen text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The gear store and more coins, played from the phone build's scene through the console.
public class StoreTests : EngineTest, IDisposable
{
	/// <summary>
	/// The real lengths, read once when the class loads, so Dispose can put them back.
	/// </summary>
	static readonly float[] saleLengths = FlashSale.StartingLength;

	void IDisposable.Dispose()
	{
		FlashSale.StartingLength = saleLengths;
		// With build "" Load only clears the flags and returns without loading.
		Load(0, 0, "");
		base.Dispose();
	}

	public StoreTests()
	{
		Console.SetOut(output);
		// Sales last (and the daily sale windows open for) two seconds, so no sale starts by the clock
		FlashSale.StartingLength = new[] { 2f / 3600f };
	}

	// The phone build (with a build's billing flag; "": the flags only cleared) with that much in the wallet, past its first frame.
	protected static void Load(long coins, int grubs, string build = null)
	{
		// A flag is set only when it equals build, so null clears all four and still loads.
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

	// The flash sale the loaded scene's manager runs.
	static FlashSale Sale()
	{
		return GameObject.Find("FlashSaleManager").GetComponent<FlashSaleManager>().currentSale;
	}

	[Fact]
	public void GearIsBoughtWithCoinsAndEquippedAndTooDearCharactersBringInMoreCoins()
	{
		Load(12000, 3);
		// The boots take 10,000 of 12,000 coins. Amelia's grub price is out of reach of 3 grubs,
		// so tapping her opens MoreCoinsPanel and spends nothing.
		string shown = Type("tap Store", "tap HikingBoots.Coins", "tap Amelia.Grubs", "tap Store", "screen");
		Assert.Equal(2000, GameState.Instance.Coins);
		Assert.Equal(StoreItem.Gear.HikingBoots, GameState.Instance.GetGearAtIndex(0));
		Assert.Contains("Panel: MoreCoinsPanel", shown);
		Assert.Equal(3, GameState.Instance.GrubCount);
		Assert.False(GameState.Instance.GetBool(GameState.SaveKey.Character1));
		Assert.Contains("  Coins: 2,000", shown);
		Assert.Contains("  HikingBoots.Owned: OWNED", shown);
		Assert.DoesNotContain("HikingBoots.Price", shown);
		Type("tap Back", "tap Gear", "wait 0.1");
		// Reopening the gear list snaps to the equipped boots.
		Assert.Equal("HikingBoots", UIPanelManager.instance.CurrentPanel.GetComponent<StorePanel>().ScrollList.SnappedItem.gameObject.name);
	}

	[Fact]
	public void APackFailsUnpaidAndOnlyACompletedPurchaseGrantsItsCoins()
	{
		Load(0, 0);
		// The tap alone fails unpaid; only the completion hook credits 75,000 coins and counts one
		// purchase.
		string shown = Type("tap Store", "tap MoreCoins", "wait 0.1", "tap CoinPack1.Buy", "wait 0.1");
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
		// The like row pays 500 once; the second tap finds no active button. The video adds one
		// grub, and the badge drops from 3 to 2.
		string shown = Type("tap Store", "screen", "tap MoreCoins", "wait 0.1", "tap LikeSurvivalRun.Buy", "tap LikeSurvivalRun.Buy",
			"tap VungleVideoGrubs.Buy", "tap Store", "screen");
		Assert.Equal(500, GameState.Instance.Coins);
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.Contains("OpenURL: http://game-page.example/", shown);
		Assert.Contains("no dialog answer or active button named 'LikeSurvivalRun.Buy'", shown);
		Assert.Contains("  MoreCoins.Badge: 3", shown);
		Assert.Contains("  MoreCoins.Badge: 2", shown);
	}

	[Fact]
	public void TheOtherBuildsPayThroughTheirBillingAndOnlyACompletedPaymentCredits()
	{
		Load(0, 0, "fortumo");
		// Each build shows its own billing rows and hides the others. Coins arrive only after a
		// completed payment and a frame.
		string shown = Type("tap Store", "tap MoreCoins", "tap FortumoCoins.Buy", "wait 0.1", "screen");
		Assert.Contains("[Fortumo] payment for YOUR_COIN_PACK_SERVICE_ID failed: not billed", shown);
		Assert.DoesNotContain("CoinPack0.Buy", shown);
		FortumoPay.Fortumo.TestCompletePayment("YOUR_COIN_PACK_SERVICE_ID", "5000");
		Engine.Frame();
		Assert.Equal(5000, GameState.Instance.Coins);

		Load(0, 0, "nook");
		shown = Type("tap Store", "tap MoreCoins", "tap Cloner0.Buy", "wait 0.1", "screen");
		Assert.Contains("[Fortumo] payment for COIN CLONER failed: not billed", shown);
		Assert.DoesNotContain("FortumoCoins.Buy", shown);
		Assert.False(GameState.Instance.CoinCounterfeit);

		Load(0, 0, "amazon");
		shown = Type("tap Store", "tap MoreCoins", "wait 0.1", "tap CoinPack0.Buy", "wait 0.1");
		Assert.Contains("[Amazon IAP] purchase of com.f84games.survivalrun.newcoinpack0 failed: not paid", shown);
		AmazonIAP.TestCompletePurchase("com.f84games.survivalrun.newcoinpack0");
		Assert.Equal(10000, GameState.Instance.Coins);
	}

	[Fact]
	public void GamepadFocusMovesThroughTheMoreCoinsRowsAndConfirmsOne()
	{
		Load(0, 0);
		// Three Downs and an Up land on the like row, and A buys it for 500 coins. Focus then ends
		// on the video row.
		string shown = Type("tap Store", "tap MoreCoins", "connect icade", "button Down", "button Down", "button Down", "button Up", "button A");
		Assert.Contains("Gamepad: LikeSurvivalRun (LikeSurvivalRun.Buy)\n", shown.Replace("\r", ""));
		Assert.Contains("Gamepad: VungleVideoGrubs", shown);
		Assert.Equal(500, GameState.Instance.Coins);
		Assert.True(GameState.Instance.LikedF84GamesOnFacebook);
		Assert.EndsWith("Gamepad: VungleVideoGrubs (VungleVideoGrubs.Buy)", shown.Trim());
	}

	[Fact]
	public void AReloadedSceneLeavesNoOldMoreCoinsGamepadListening()
	{
		// Reads the private static event by reflection and counts its handlers.
		Func<int> listeners = () => ((Delegate)typeof(MoreCoinsPanel).GetField("itemMarkedAsOwned", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).GetInvocationList().Length;
		Load(0, 0);
		Type("tap Store", "tap MoreCoins");
		int before = listeners();
		Load(0, 0);
		Type("tap Store", "tap MoreCoins");
		// A second load must not add to the handlers left by the first.
		Assert.Equal(before, listeners());
	}

	[Fact]
	public void AtMostFiveVideoRewardsCountInEighteenHours()
	{
		Load(0, 0);
		VungleManager vungle = VungleManager.instance;
		// One reward 19 h ago falls outside the 18-hour window. Four more, 0 to 3 h ago, leave
		// room for one more of five.
		vungle.setRewardTime(DateTime.Now.AddHours(-19));
		for (int i = 0; i < 4; i++)
			vungle.setRewardTime(DateTime.Now.AddHours(-i));
		Assert.True(vungle.hasAvailableRewards());
		vungle.onVungleView();
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.False(vungle.hasAvailableRewards());
		// A sixth view inside the window grants nothing.
		vungle.onVungleView();
		Assert.Equal(1, GameState.Instance.GrubCount);
	}

	[Fact]
	public void AFlashSalesPopupLeadsToItsRowWhichSellsAtTheSalePriceUntilItExpires()
	{
		GameState.Instance.TotalGames = 1;
		Load(100000, 0);
		FlashSaleManager manager = GameObject.Find("FlashSaleManager").GetComponent<FlashSaleManager>();
		FlashSale sale = manager.currentSale;
		sale.StartSale(manager.StoreScrollList);
		// With the sale started, Play shows its popup, Yes opens its store row, and Buy pays the
		// sale cost.
		string shown = Type("tap Play", "screen", "tap FlashSale.Yes", "screen", "tap FlashSale.Buy");
		Assert.Contains("Popup: FlashSalePopup", shown);
		Assert.Contains("  FlashSalePopup.Text: " + sale.saleItemName + " is on sale for only " + sale.saleItemCost.ToString("n0") + " coins!", shown);
		Assert.Contains("Panel: StorePanel", shown);
		Assert.Contains("  FlashSale.Item: " + sale.saleItemName, shown);
		Assert.Equal(100000 - sale.saleItemCost, GameState.Instance.Coins);
		Assert.True(sale.soldOut || sale.saleItemIsUtility);
		// Real time passes beyond the two-second length, so the sale expires, hides and leaves the
		// screen.
		System.Threading.Thread.Sleep(2100);
		Type("wait 0.1", "screen");
		Assert.True(sale.expired);
		Assert.False(sale.gameObject.activeSelf);
		Assert.DoesNotContain("FlashSale", Type("screen"));
	}

	// A six-hour sale that started at eight last night ends at two this morning.
	[Fact]
	public void ASaleStartedLateInTheEveningEndsAfterMidnight()
	{
		Load(0, 0);
		FlashSale.StartingLength = new[] { 6f };
		GameState.Instance.FSStartTime = DateTime.Today.AddHours(-4).ToString();
		FlashSale sale = Sale();
		// ResumeSale must succeed only before 2:00, and timeLeft's hour field must count down to
		// 2:00.
		Assert.Equal(DateTime.Now.Hour < 2, sale.ResumeSale(false, "GearGPS", .5f, false, true, 1));
		Assert.Equal((DateTime.Today.AddHours(2) - DateTime.Now).Hours, int.Parse(sale.timeLeft.Split(':')[0]));
	}

	// Sales within reach draw every discount, the last (75%) too.
	[Fact]
	public void SalesWithinReachDrawTheLargestDiscountToo()
	{
		Load(0, 0);
		FlashSale sale = Sale();
		// With no out-of-reach sales, 60 draws are expected to hit 0.75 at least once.
		sale.chanceOfJustOutOfReach = 0;
		List<float> discounts = new List<float>();
		for (int i = 0; i < 60; i++)
		{
			sale.StartSale(sale.flashSaleManager.StoreScrollList);
			discounts.Add(GameState.Instance.FSPercentage);
		}
		Assert.Contains(.75f, discounts);
	}

	// A grub sale meant to lie just out of reach of the 8 grubs held: its grub price (at most 90), discounted, above 8.
	[Fact]
	public void AGrubSaleOutOfReachIsPricedInGrubsAboveThoseHeld()
	{
		Load(0, 8);
		GameState.Instance.CurrentCoins = 1000000;
		FlashSale sale = Sale();
		sale.chanceOfJustOutOfReach = 100;
		for (int i = 0; i < 30; i++)
		{
			sale.StartSale(sale.flashSaleManager.StoreScrollList);
			Assert.True(sale.usesPremium);
			// Each of the 30 draws must be priced in grubs, between 9 and 90.
			Assert.InRange(sale.saleItemCost, 9, 90);
		}
	}

	// A sale meant to lie just out of reach, after a run that earned more than every discounted price: one of the discounts all the same.
	[Fact]
	public void ASaleOutOfReachForAPlayerWhoCanAffordEveryDiscountStillStarts()
	{
		Load(0, 1000000);
		GameState.Instance.CurrentCoins = 1000000;
		FlashSale sale = Sale();
		sale.chanceOfJustOutOfReach = 100;
		sale.StartSale(sale.flashSaleManager.StoreScrollList);
		Assert.True(sale.started);
		Assert.Contains(GameState.Instance.FSPercentage, FlashSale.PercentDecreaseOptions);
	}

	[Fact]
	public void TheDailyRewardShowsOnEnteringTheMenuAndIsGrantedOnDismiss()
	{
		GameState.Instance.TotalGames = 1;
		// A last reward 20 h ago with a streak of 2 makes today the third day. Collecting grants 3
		// grubs and raises the streak to 3.
		GameState.Instance.DRLastRewardTime = DateTime.Now.AddHours(-20).ToString();
		GameState.Instance.DRConsecutiveRewards = 2;
		GameState.Instance.DRNextRewardReference = "Day3Grubs";
		Load(0, 0);
		string shown = Type("tap Play", "screen", "tap DailyReward.Collect", "screen");
		Assert.Contains("Popup: DailyRewardsPopup", shown);
		Assert.Contains("  TodaysReward: 3 grubs", shown);
		Assert.Equal(3, GameState.Instance.GrubCount);
		Assert.Equal(3, GameState.Instance.DRConsecutiveRewards);
	}

	[Theory]
	[InlineData(-2, 4, 4, 0)]
	[InlineData(-40, 4, 1, 250)]
	public void TheStreakWaitsOutTheDayAndStartsOverAfterAMissedOne(int hours, int streak, int streakAfter, int coins)
	{
		GameState.Instance.TotalGames = 1;
		GameState.Instance.DRLastRewardTime = DateTime.Now.AddHours(hours).ToString();
		GameState.Instance.DRConsecutiveRewards = streak;
		GameState.Instance.DRNextRewardReference = "Day1Coins";
		Load(0, 0);
		Type("tap Play", "tap DailyReward.Collect");
		Assert.Equal(streakAfter, GameState.Instance.DRConsecutiveRewards);
		Assert.Equal(coins, GameState.Instance.Coins);
	}

	[Fact]
	public void ASupplyDropSpinsStopsOnAWeightedRewardAndGrantsIt()
	{
		Load(7500, 0);
		Transform slot = UIPanelManager.instance.transform.Find("StorePanel/SupplyDropPopup/Slot1");
		foreach (SupplyDropSlotItem item in slot.GetComponentsInChildren<SupplyDropSlotItem>(true))
			item.currencyAmount = item.name == "Coins1" ? 1 : 1000000;
		string shown = Type("tap Store", "tap SupplyDrop.Coins", "wait 1", "tap SupplyDrop.Stop", "wait 2", "screen");
		Assert.Equal(1, GameState.Instance.Coins);
		Assert.Equal(1, GameState.Instance.GetInt(GameState.SaveKey.SupplyDropsBought));
		Assert.Contains("  SupplyDrop.Reward1: You got 1 coins!", shown);
		Assert.Matches("SupplyDrop.Reward2: You (unlocked|got)", shown);
		// The reward lines clear within two more seconds.
		Assert.DoesNotContain("SupplyDrop.Reward", Type("wait 2", "screen"));
	}

	[Fact]
	public void GamepadFocusMovesAlongAStoreRowAndBuysWithTheCurrencyItHolds()
	{
		Load(0, 20);
		// Two Downs and a Right reach Amelia's grub price. A buys her for 10 of 20 grubs, the row
		// turns to Owned, and Down moves to the next character's coin price.
		string shown = Type("tap Store", "connect icade", "button Down", "button Down", "button Right", "button A", "button Down");
		Assert.Contains("Gamepad: Amelia (Amelia.Grubs)", shown);
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.Character1));
		Assert.Equal(10, GameState.Instance.GrubCount);
		Assert.EndsWith("Gamepad: Amelia (Amelia.Owned)\nGamepad: Bruno (Bruno.Coins)", shown.Trim().Replace("\r", ""));
	}
}
