/*
 * Drives the canvas build end to end. Each test boots through Boot, taps buttons by name through
 * Type, and then checks three things: the save, the game server's records and the panels shown.
 * Boot opens the page for the player and records every call the game makes out to the page. It
 * then loads the scene and runs one second. Clear runs both in the constructor and after Dispose,
 * so static delegates, the popup queue and the build flag left by one test never reach the next. A
 * second launch is made by resetting the engine, deleting the local prefs file, and calling Clear
 * and Boot again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The Facebook canvas build played from the start: the page opens it for its player, the game talks to the game server.
public class FacebookTests : EngineTest, IDisposable
{
	/// <summary>
	/// Each call the game makes out to the page, written as name(args joined by commas), in the
	/// order made. The invite and credits tests compare the whole list.
	/// </summary>
	readonly List<string> pageCalls = new List<string>();

	/// <summary>
	/// xUnit builds a new instance for each test, so this cleanup and the muted console apply to
	/// every test in the file.
	/// </summary>
	public FacebookTests()
	{
		Clear();
		Console.SetOut(TextWriter.Null);
	}

	/// <summary>
	/// Dispose() here is the inherited member, not this explicit interface implementation, which
	/// can't be called by name from inside the class. So it does not recurse, and Clear runs after
	/// the engine's own teardown.
	/// </summary>
	void IDisposable.Dispose()
	{
		Dispose();
		Clear();
	}

	// Each boot starts anew, and leaves nothing to other tests: the game's static events and popup queue are emptied.
	static void Clear()
	{
		// The queue hears its popup removed before the events go (a popup left showing would hold the back key).
		PopupQueue.popupQueue.Clear();
		PopupQueue.FireEventPopupRemoved();
		// Every static field of every type in the game's assembly, public or not, whose type
		// derives from Delegate is set to null. This covers event backing fields as well as plain
		// delegate fields.
		foreach (Type type in typeof(FacebookManager).Assembly.GetTypes())
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(null, null);
		// This is the same call MenusTests uses in its finally block to switch a build flag off.
		Scenes.SetBuild("facebook", false);
	}

	// The page opens the game; the data bundle's gameplay scene loads and the profile arrives.
	void Boot()
	{
		FacebookPage.Open(Scenes.FacebookPlayer);
		Action<string, object[]> page = Engine.OnExternalCall;
		Engine.OnExternalCall = (function, args) =>
		{
			pageCalls.Add(function + "(" + string.Join(",", args) + ")");
			page(function, args);
		};
		Engine.LoadScene(Scenes.Facebook);
		// The tests count on one second of engine time being enough for the gameplay scene and the
		// profile both to be in place.
		Engine.Run(1f);
	}

	[Fact]
	public void BootLoadsTheGameplaySceneAndDecodesTheProfileIntoTheSave()
	{
		Boot();
		// 100001 is the player the page opened, and the server records read below are keyed by
		// this id.
		Assert.Equal("100001", FacebookManager.Instance.FacebookId);
		Assert.Equal("PanelManager", UIPanelManager.instance.name);
		Assert.Equal(-2000f, GameObject.Find("GameLoadingPane").transform.position.z);
		// The profile's values now sit in GameState: 5000 coins, 10 grubs, the default character
		// and flag, the store unlocked and the tutorial on.
		Assert.Equal(5000, GameState.Instance.Coins);
		Assert.Equal(10, GameState.Instance.GrubCount);
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.Character0));
		Assert.Equal(GameState.SaveKey.FlagDefault, GameState.Instance.CurrentFlag);
		Assert.False(FacebookManager.Instance.GetPurchaseLock());
		Assert.True(GameState.Instance.IsTutorialActive);
	}

	[Fact]
	public void AProfileTheGameCannotReadShowsTheErrorAndKeepsTheStoreLocked()
	{
		Engine.LoadScene(Scenes.Facebook);
		Engine.Frame();
		// The message is the RC4-encrypted JSON, hex-encoded. Its JSON holds only a player id,
		// which the manager cannot take as a profile.
		GameObject.Find("FacebookManager").SendMessage("OnPlayerInfoRetrieved", RC4.StrToHexStr(new RC4("RC4_KEY_PLACEHOLDER", "{\"player\":{\"id\":\"1\"}}").EnDeCrypt()));
		Assert.Equal("ERROR", GameObject.Find("OkayButtonDialog").GetComponent<OkayButtonDialog>().heading.Text);
		// A failed decode leaves the purchase lock set, so nothing can be bought.
		Assert.True(FacebookManager.Instance.GetPurchaseLock());
	}

	[Fact]
	public void LeaderboardsRankFriendsOrTheWorldByScore()
	{
		Boot();
		// Friends are ranked by score, highest first; the top row, Max Berg, reads 103,400.
		Assert.Equal(new[] { "Max Berg", "Alex Rivera", "Jo Chen", "Sam Walker" }, Ranking());
		Assert.Equal("103,400", FriendsDisplay.Instance.rankingsScrollList.GetItem(0).gameObject.GetComponent<FriendPane>().scoreText.Text);
		// The world's friend scores keep their own order, not the leaderboard's. The run test
		// later steers past the 620 one.
		Assert.Equal(new long[] { 0, 1830, 620, 3950 }, GameWorld.Instance.FriendScores.ConvertAll(f => f.score));
		Type("tap WorldwideButton", "wait 0.2");
		// Worldwide adds a player above the four friends. The fifth row is built from the player
		// pane prefab, yet it still carries a FriendPane, which Ranking needs.
		Assert.Equal(new[] { "Kim Novak", "Max Berg", "Alex Rivera", "Jo Chen", "Sam Walker" }, Ranking());
		Assert.Equal("PlayerPane(Clone)", FriendsDisplay.Instance.rankingsScrollList.GetItem(4).gameObject.name);
	}

	// A row added this frame has no friend info yet: a lookup passes over it.
	[Fact]
	public void ALookupPassesOverALeaderboardRowNotYetFilled()
	{
		Boot();
		FriendsDisplay.Instance.AddFriendPane(new FacebookFriendInfo { facebookId = "100005", name = "Kim Novak" });
		// 100006 is held by no row, so the lookup walks every row, including the Kim Novak row
		// added this frame, and returns null instead of failing on it.
		Assert.Null(FriendsDisplay.Instance.GetFriendPaneByUserId("100006"));
	}

	/// <summary>
	/// Names of the ranking rows in display order. Every row must carry a FriendPane with a name
	/// text, or GetComponent returns null and the read fails.
	/// </summary>
	List<string> Ranking()
	{
		List<string> names = new List<string>();
		UIScrollList list = FriendsDisplay.Instance.rankingsScrollList;
		for (int i = 0; i < list.Count; i++)
			names.Add(list.GetItem(i).gameObject.GetComponent<FriendPane>().nameText.Text);
		return names;
	}

	[Fact]
	public void InvitesGoToThePageFromTheColumnAndTheMultiSelectPanel()
	{
		Boot();
		Type("tap Dana/InviteButton", "tap InviteFriendsButton", "tap SelectAllButton", "tap SendInvitesButton");
		// The column's invite button sends one id. Select all on the multi-select panel sends all
		// three invitable friends in a single call.
		Assert.Equal(new[] { "sendInviteToFriend(200002)", "inviteFriendIds(200001,200002,200003)" }, pageCalls);
	}

	[Fact]
	public void GiftsSentToFriendsReachTheirInboxesAndTheyAreNoLongerGiftable()
	{
		Boot();
		// Only Jo Chen is checked, so the page gets her id alone, and the server stores gift 3
		// with her as the recipient.
		Type("tap InboxButton", "wait 0.2", "tap SendGiftsButton", "wait 0.2", "tap JoChen/CheckButton", "tap SendGiftsButton", "wait 0.2");
		Assert.Equal("sendGiftsToFriendIds(100003)", pageCalls[0]);
		Assert.Equal("100003", GameServer.Gift("3")["recipient_id"]);
		Type("tap InboxButton", "wait 0.2", "tap SendGiftsButton", "wait 0.2");
		Assert.Equal(2, FacebookSendGiftsPanel.Instance.scrollingList.GetItem(0).gameObject.transform.childCount);
	}

	[Fact]
	public void TheSendGiftsPanelFindsAFriendsPaneByTheirId()
	{
		Boot();
		Type("tap InboxButton", "wait 0.2", "tap SendGiftsButton", "wait 0.2");
		Assert.Equal("100003", FacebookSendGiftsPanel.Instance.GetPaneByFriendId("100003").GetComponent<FacebookInviteCheckPane>().userId);
	}

	// The drop's slots stop on coins or grubs and on a store item: what their texts name, the server now keeps.
	[Fact]
	public void AGiftOpenedIsMarkedUsedAndItsSupplyDropGrantsThroughTheServerWhatItsReelsName()
	{
		Boot();
		Type("tap InboxButton", "wait 0.2", "tap OpenGiftButton", "wait 0.2");
		// The mask camera is on while the drop's reels spin. Stopping them and waiting five
		// seconds turns it off.
		Assert.True(FacebookInboxPanel.Instance.facebookMaskCamera.activeSelf);
		// Opening marks gift 2 used on the server at once, before the reels stop; gift 1 stays
		// unused.
		Assert.Equal("1", GameServer.Gift("2")["used"]);
		Assert.Equal("0", GameServer.Gift("1")["used"]);
		// The server balances are read before the reels stop, so the grant can be measured as the
		// difference afterwards.
		string coins = (string)GameServer.Record("100001", "coins"), grubs = (string)GameServer.Record("100001", "grub_count");
		Type("tap StopButton", "wait 5");
		Assert.False(FacebookInboxPanel.Instance.facebookMaskCamera.activeSelf);
		SupplyDropSlot[] slots = SupplyDropPopup.Instance.GetComponents<SupplyDropSlot>();
		SupplyDropSlotItem currency = slots[0].SlotItemPosition.GetComponentInChildren<SupplyDropSlotItem>();
		Assert.Equal("You got " + currency.currencyAmount + " " + currency.CurrencyString + "!", slots[0].RewardText.Text);
		bool inCoins = currency.currencyType == SupplyDropSlotItem.CurrencyType.Coins;
		// Exactly one currency gains the slot's amount. With coins the grub count stays as it was,
		// and with grubs the coins do.
		Assert.Equal(long.Parse(coins) + (inCoins ? currency.currencyAmount : 0), long.Parse((string)GameServer.Record("100001", "coins")));
		Assert.Equal(long.Parse(grubs) + (inCoins ? 0 : currency.currencyAmount), long.Parse((string)GameServer.Record("100001", "grub_count")));
		StoreItemInfo item = slots[1].SlotItemPosition.GetComponentInChildren<SupplyDropSlotItem>().storeItemInfoReference;
		Assert.Contains(item.itemName, slots[1].RewardText.Text);
		// The store item is found on the server by the purchase id the manager maps its save key
		// to, among the entries under purchases, purchase.
		string id = FacebookManager.Instance.GetPurchaseIdFromMapBySaveKey(item.saveKey).ToString();
		Assert.Contains(id, ((IList)((Hashtable)GameServer.Record("100001", "purchases"))["purchase"]).Cast<Hashtable>().Select(p => (string)p["purchase_id"]));
	}

	[Fact]
	public void AStorePurchaseGoesThroughTheServerAndTheGearBoughtIsWorn()
	{
		Boot();
		// The gear takes the balance from 5000 to 0 both locally and on the server. It is then
		// worn in gear slot 0, and its row reads Equipped!.
		Type("tap StoreButton", "tap GearButton", "tap CoinCounter/CoinsBuyButton", "wait 0.2");
		Assert.Equal(0, GameState.Instance.Coins);
		Assert.Equal("0", GameServer.Record("100001", "coins"));
		Assert.True(GameState.Instance.GetBool(GameState.SaveKey.GearCoinCounter));
		Assert.Equal(StoreItem.Gear.CoinCounter, GameState.Instance.GetGearAtIndex(0));
		Assert.Equal("Equipped!", FacebookStorePanel.Instance.scrollList.GetItem(0).gameObject.GetComponent<FacebookStorePane>().equipText.Text);
		// With no coins left the hatchet is refused. The dialog reads NOT ENOUGH and the store
		// switches to its credits category.
		Type("tap UtilitiesButton", "tap Hatchet/CoinsBuyButton", "wait 0.2");
		Assert.Equal(0, GameState.Instance.HatchetCount);
		Assert.Equal("NOT ENOUGH", GameObject.Find("OkayButtonDialog").GetComponent<OkayButtonDialog>().heading.Text);
		Assert.Equal("FacebookCredits", FacebookStorePanel.Instance.categoryText.Text);
		// Bought with grubs instead, the hatchet takes the count from 10 to 8.
		Type("tap OkayButton", "tap UtilitiesButton", "tap Hatchet/GrubsBuyButton", "wait 0.2");
		Assert.Equal(1, GameState.Instance.HatchetCount);
		Assert.Equal(8, GameState.Instance.GrubCount);
		Type("tap SpecialsButton", "tap SupplyDrop/GrubsBuyButton", "wait 0.2", "tap StopButton", "wait 5");
		Assert.StartsWith("You got", SupplyDropPopup.Instance.GetComponent<SupplyDropSlot>().RewardText.Text);
	}

	[Fact]
	public void AFacebookCreditsPurchaseIsAnsweredUnsuccessfulAndGrantsNothing()
	{
		Boot();
		Type("tap StoreButton", "tap FacebookCreditsButton", "tap 1,000Coins/CreditsBuyButton", "wait 0.2", "tap 50Grubs/CreditsBuyButton", "wait 0.2", "tap Rib/CreditsBuyButton", "wait 0.2");
		// Each credits button asks the page for a purchase by an index: 0, 4 and 53 here. The
		// unsuccessful answer grants nothing and clears the tentative amount to 0 and the
		// tentative item to ObjectiveNone.
		Assert.Equal(new[] { "requestFacebookCoinPurchase(0)", "requestFacebookCoinPurchase(4)", "requestFacebookCoinPurchase(53)" }, pageCalls);
		Assert.Equal(5000, GameState.Instance.Coins);
		Assert.False(GameState.Instance.GetBool(GameState.SaveKey.GearRib));
		Assert.Equal(0, FacebookManager.Instance.TentativeCoinPurchaseAmount);
		Assert.Equal(GameState.SaveKey.ObjectiveNone, FacebookManager.Instance.TentativeItemToBuy);
	}

	[Fact]
	public void LevelSelectsGearAndMoreCoinsOpenTheStoresWhoseBackLeadsToLevelSelect()
	{
		Boot();
		// Collect takes the daily reward and No answers the popup that follows it. Only then do
		// the level select buttons respond.
		Type("tap CollectButton", "tap NoButton", "tap Play", "tap Gear", "tap MoreCoins");
		Assert.Equal("MoreCoinsPanel", UIPanelManager.instance.CurrentPanel.name);
		// Back from either store returns to level select, where Gear can be tapped again.
		Type("tap Back", "tap Gear", "tap Back");
		Assert.Equal("LevelSelectPanel", UIPanelManager.instance.CurrentPanel.name);
	}

	[Fact]
	public void ASherpaBoughtShowsTheLevelGoingUpUntilCancelled()
	{
		Boot();
		Type("tap CollectButton", "tap NoButton", "tap StoreButton", "tap SpecialsButton", "tap Sherpa/GrubsBuyButton", "wait 1");
		SherpaPopup sherpa = FacebookManager.Instance.sherpaPopup;
		// The bought popup is shown at the origin with z at -50. Its level text reads 2.
		Assert.Equal(new Vector3(0f, 0f, -50f), sherpa.transform.position);
		Assert.Equal("2", sherpa.LevelText.Text);
		Type("tap CancelButton");
		// Cancelling hides it by moving it to 10000 on every axis, not by deactivating it.
		Assert.Equal(new Vector3(10000f, 10000f, 10000f), sherpa.transform.position);
	}

	// A new browser, without the local save: the server's profile brings back the flag chosen and the way up the level.
	[Fact]
	public void TheFlagChosenAndTheLevelProgressComeBackFromTheServerWithoutTheLocalSave()
	{
		Boot();
		// This plays a 20 second run, then buys the Italy flag with coins and equips it.
		Type("tap CollectButton", "tap NoButton", "tap Play", "tap Play", "wait 20", "tap StoreButton", "tap FlagsButton", "tap ItalyFlag/CoinsBuyButton", "wait 0.2", "tap ItalyFlag/EquipButton", "tap CloseButton", "wait 0.2");
		long distance = GameState.Instance.DistanceInCurrentLevel;
		// The reset, the deleted prefs file and Clear make the second Boot a first launch. The
		// server is then the only source left for the distance and the flag.
		Engine.Reset();
		File.Delete(Path.Combine(Engine.DataFolder, "PlayerPrefs.txt"));
		Clear();
		Boot();
		Assert.True(distance > 0);
		Assert.Equal(distance, GameState.Instance.DistanceInCurrentLevel);
		Assert.Equal(GameState.SaveKey.FlagItaly, GameState.Instance.CurrentFlag);
	}

	[Fact]
	public void PowerUpRowsCostTheirNextLevelAndHiddenItemsAreLeftOut()
	{
		Boot();
		// MegaCoin is set to level 3, and its row must cost MeterCosts[3] and show the level 3
		// text.
		GameState.Instance.SetInt(GameState.SaveKey.MegaCoinLevel, 3);
		// The hidden Boost row is left out of the 3 rows counted below.
		FacebookManager.Instance.storeItems.Find(i => i.saveKey == GameState.SaveKey.BoostLevel).isHidden = true;
		Type("tap StoreButton");
		UIScrollList rows = FacebookStorePanel.Instance.scrollList;
		Assert.Equal(3, rows.Count);
		FacebookStorePane megaCoin = rows.GetItem(0).gameObject.GetComponent<FacebookStorePane>();
		Assert.Equal(StoreItem.MeterCosts[3], megaCoin.Cost);
		Assert.Equal(Localization.instance.Get("PowerUp.MegaCoinLevel.3"), megaCoin.statusText.Text);
	}

	[Fact]
	public void TheDayAfterARewardTheNextIsRegisteredAndTheFlashSaleFollows()
	{
		Boot();
		// The server data's reward is 20 hours old, so this boot registers Day2Grubs as today's
		// reward and shows the popup in place at z -20.
		Assert.Equal("Day2Grubs", GameServer.Record("100001", "todaysReward"));
		Assert.Equal(new Vector3(0f, 0f, -20f), GameObject.Find("DailyRewardsPopup").transform.localPosition);
		Type("tap CollectButton");
		// Collecting adds 2 grubs, from 10 to 12, and no coins.
		Assert.Equal(new long[] { 5000, 12 }, new long[] { GameState.Instance.Coins, GameState.Instance.GrubCount });
		StoreItemInfo sale = FacebookManager.Instance.flashSaleItem;
		Assert.True(sale.isFlashSaleCandidate);
		// After the reward comes the flash sale for a candidate item, at its coin cost.
		Assert.Equal(new Vector3(0f, 0f, -20f), GameObject.Find("FlashSalePopup").transform.localPosition);
		Assert.Equal("The " + sale.itemName + " item is now only " + sale.coinCost + " Coins!", GameObject.Find("FlashSalePopup").GetComponent<FlashSalePopup>().bodyText.Text);
	}

	// Two days or more since the last reward: a new set, not registered; under 16 hours: none.
	[Theory]
	[InlineData(40, true)]
	[InlineData(2, false)]
	public void TheDailyRewardFollowsTheHoursSinceTheLastOne(int hours, bool shown)
	{
		string data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Plugins", "GameServer.json"));
		Directory.CreateDirectory(Engine.DataFolder);
		// The data's relative reward_hours_ago field is replaced by an absolute reward_time, the
		// given hours before now, in sortable format. The copy written to the data folder carries
		// it.
		File.WriteAllText(Path.Combine(Engine.DataFolder, "gameserver.json"), data.Replace("\"reward_hours_ago\": \"20\"", "\"reward_time\": \"" + DateTime.Now.AddHours(-hours).ToString("s") + "\""));
		Boot();
		// The popup counts as shown when its local y is 0: at 40 hours it is, at 2 hours it is
		// not.
		Assert.Equal(shown, GameObject.Find("DailyRewardsPopup").transform.localPosition.y == 0f);
		// In both cases tomorrow's reward is Day2Grubs.
		Assert.Equal("Day2Grubs", GameServer.Record("100001", "tomorrowsReward"));
	}

	[Fact]
	public void TheSoundButtonMutesAndUnmutesAndTheInfoButtonRollsTheCredits()
	{
		Boot();
		Type("tap SoundButton");
		// Muting sets both the music volume and the listener volume to 0 and scales the disabled
		// mark up to full size. A second tap brings sound back to 1.
		Assert.Equal(0f, GameState.Instance.MusicVolume);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(Vector3.one, GameObject.Find("SoundDisabled").transform.localScale);
		Type("tap SoundButton");
		Assert.Equal(1f, GameState.Instance.SoundVolume);
		Type("tap InfoButton", "wait 0.1");
		Transform scroller = GameObject.Find("CreditsScreen").transform.Find("Scroller");
		Assert.Equal(10, scroller.childCount);
		Assert.Equal("Design and Programming", scroller.GetChild(2).GetComponent<SpriteText>().Text);
		Type("tap CloseCreditsButton");
		// GameObject.Find sees no active credits screen once it is closed.
		Assert.Null(GameObject.Find("CreditsScreen"));
	}

	// After the intro the head start buttons shown are the ones flagged available.
	[Theory]
	[InlineData(1, true)]
	[InlineData(0, false)]
	public void TheHeadStartsOwnedAreFlaggedAvailableAfterTheIntro(int headStarts, bool headStartAvailable)
	{
		Boot();
		GameState.Instance.IsTutorialActive = false;
		// IsMegaBoostAvailableNow follows SuperHeadStartCount, which is held at 1 here.
		// IsSuperBoostAvailableNow follows HeadStartCount.
		GameState.Instance.HeadStartCount = headStarts;
		GameState.Instance.SuperHeadStartCount = 1;
		// Turning the tutorial off lets the run reach the head start offer. The 4.5 second wait
		// covers the intro.
		Type("tap CollectButton", "tap NoButton", "tap Play", "tap Play", "wait 4.5");
		Assert.True(FacebookGameplayPanel.Instance.IsMegaBoostAvailableNow);
		Assert.Equal(headStartAvailable, FacebookGameplayPanel.Instance.IsSuperBoostAvailableNow);
	}

	[Fact]
	public void ARunSteeredPastAFriendsMarkerEndsInTheResultsWhichSaveTheProgressToTheServer()
	{
		Boot();
		Type("tap CollectButton", "tap NoButton", "tap Play", "tap Play", "wait 1");
		Assert.Equal("GameplayPanel", UIPanelManager.instance.CurrentPanel.name);
		Assert.True(FacebookManager.Instance.IsRunActive);
		Assert.True(GameObject.Find("GameplayGearBoxes").activeInHierarchy);
		Drive(40f);
		// Jo Chen's marker stands at her longest run
		Assert.True(GameState.Instance.CurrentDistance > 620);
		// Twenty more seconds end the run. The results panel takes over, and the longest run and
		// high score reach the server as strings.
		Type("wait 20");
		Assert.Equal("GameOverPanel", UIPanelManager.instance.CurrentPanel.name);
		Assert.False(FacebookManager.Instance.IsRunActive);
		Assert.True(GameState.Instance.LongestRun > 0);
		Assert.Equal(GameState.Instance.LongestRun.ToString(), GameServer.Record("100001", "longest_run"));
		Assert.Equal(GameState.Instance.HighestScore.ToString(), GameServer.Record("100001", "score"));
		// From the results, button A on a controller connected through the console starts the next
		// run.
		Type("connect icade", "button ButtonA");
		Assert.True(FacebookManager.Instance.IsRunActive);
	}
}
