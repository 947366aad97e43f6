/*
 * Drives whole runs in the game scene through typed console commands and real frames. It asserts
 * on runner movement states, GameState counters and the text the screen command prints. Start
 * clears the tutorial, seeds saved PlayerPrefs counts, loads the scene and taps through the intro,
 * so each test begins mid-run. Place pulls a piece from a GameWorld pool, often found by
 * reflection on a field named kind plus Caches, and sets it just ahead of the runner. Until steps
 * frames toward a condition within a budget, while handlers on Adventurer and PowerUp record what
 * happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The run, played from the start through the console on the phone build's scene: "play now" on the title screen, then
// swipes, taps and waits, as a player would.
public class RunTests : EngineTest
{
	// A launch with the tutorial done and these counts saved, then "play now" and the intro (the runner is under control).
	GameWorld Start(params string[] saved)
	{
		// This is set before the scene loads, so the launch skips the tutorial run.
		GameState.Instance.IsTutorialActive = false;
		foreach (string count in saved)
			PlayerPrefs.SetInt(count.Split('=')[0], int.Parse(count.Split('=')[1]));
		Console.SetOut(output);
		Engine.LoadScene(Scenes.Game);
		Type("wait 1", "tap PlayNow", "wait 4.5");
		return GameWorld.Instance;
	}

	static Adventurer.MovementState State
	{
		get { return Adventurer.Instance.movementState; }
	}

	// Frames until done (at most seconds of game time); whether it came.
	static bool Until(Func<bool> done, float seconds)
	{
		// The budget assumes 30 frames a second: 1 s allows 30 frames and 15 s allows 450. The
		// loop stops early once done holds, and done is checked once more so the last frame's
		// result counts.
		for (int frame = 0; frame < seconds * 30f && !done(); frame++)
			Engine.Frame();
		return done();
	}

	// A piece from the environment's pool, placed across the run that far ahead.
	static PlatformPiece Place(PrefabCache cache, float ahead)
	{
		// The piece is reparented to the world and faced forward at x 0, z ahead, wherever the
		// pool had parked it.
		PlatformPiece piece = cache.Spawn().GetComponent<PlatformPiece>();
		piece.transform.parent = GameWorld.Instance.transform;
		piece.transform.rotation = Quaternion.identity;
		piece.transform.position = new Vector3(0f, 0f, ahead);
		return piece;
	}

	/// <summary>
	/// Follows NextPiece from the piece under the runner to the last linked one, which the turn
	/// test treats as the corner where the track branches.
	/// </summary>
	static PlatformPiece NextTurn()
	{
		PlatformPiece piece = GameWorld.Instance.GetNearestPlatformToPlayer();
		while (piece.NextPiece != null)
			piece = piece.NextPiece;
		return piece;
	}

	[Fact]
	public void ARunPlaysOnSwipesThroughTurnsAndObstaclesAndCountsItsCoins()
	{
		// A fixed seed repeats the generated track, which the distance and turn-count ranges below
		// depend on.
		UnityEngine.Random.seed = 5;
		Start();
		int turns = 0;
		// beginTurn fires as each turn starts; its direction and gully arguments are ignored.
		Adventurer.beginTurn += (direction, gully) => turns++;
		string shown = Type("screen");
		Drive(16f);

		Assert.Contains("Panel: GameplayPanel", shown);
		// The track line reports environment, distance, speed and the runner's sideways position.
		// Another line names the swipe the next turn needs.
		Assert.Matches("Track: Forest, [0-9]+ m, about 15 m/s; runner Running at x 0.0", shown);
		Assert.Matches("swipe (left|right|left or right) in its last 20 m", shown);
		// Sixteen seconds of driving after the intro must pass two to four turns and land between
		// 300 and 400 m.
		Assert.InRange(turns, 2, 4);
		Assert.Contains(State, new[] { Adventurer.MovementState.Running, Adventurer.MovementState.Jumping, Adventurer.MovementState.Sliding });
		Assert.InRange(GameState.Instance.CurrentDistance, 300, 400);
		Assert.True(GameState.Instance.CurrentCoins > 0);
		// The trailing line break stops a longer coin count from matching by prefix.
		Assert.Contains("  CoinText: " + GameState.Instance.CurrentCoins + Environment.NewLine, Type("screen"));
	}

	[Fact]
	public void TheFirstRunIsTheTutorialWhichShowsItsSlidesOnItsTrack()
	{
		// Without Start the tutorial flag isn't cleared, so this first run is the tutorial.
		Console.SetOut(output);
		Engine.LoadScene(Scenes.Game);
		string first = Type("wait 1", "tap PlayNow", "wait 4", "screen");

		Assert.Contains("  Tutorial0: Swipe left or right to turn", first);
		Assert.True(GameState.Instance.IsTutorialActive);
		// Only text from the Track line on is searched, so the tutorial track must carry no coins.
		Assert.DoesNotContain(" coin", first.Substring(first.IndexOf("Track:")));
	}

	/// <summary>
	/// Each row names a pool-field prefix, the swipe (empty types nothing), a state the runner must
	/// pass through, and whether the run ends in a crash or fall. A trip needs no input and doesn't
	/// end the run.
	/// </summary>
	[Theory]
	[InlineData("Jump", "swipe up", Adventurer.MovementState.Jumping, false)]
	[InlineData("Jump", "", Adventurer.MovementState.Crashing, true)]
	[InlineData("ForcedSlide", "swipe down", Adventurer.MovementState.Sliding, false)]
	[InlineData("ForcedSlide", "swipe up", Adventurer.MovementState.Crashing, true)]
	[InlineData("Gap", "swipe up", Adventurer.MovementState.Jumping, false)]
	[InlineData("Gap", "", Adventurer.MovementState.Falling, true)]
	[InlineData("Trip", "", Adventurer.MovementState.Tripping, false)]
	public void AnObstacleIsJumpedOrSlidUnderOrEndsTheRun(string obstacle, string swipe, Adventurer.MovementState state, bool ends)
	{
		GameWorld world = Start();
		List<Adventurer.MovementState> states = new List<Adventurer.MovementState>();
		Adventurer.movementStateChanged += states.Add;
		// The field is found by name, so "Gap" reads GapCaches; its first pool supplies a piece 8
		// m ahead.
		PlatformPiece piece = Place(((PrefabCache[])typeof(GameWorld).GetField(obstacle + "Caches").GetValue(world))[0], 8f);
		// Waits, at most 30 frames, until the obstacle's first collider is within 3 m, so the
		// swipe lands just before it.
		Until(() => piece.BoxColliders[0].bounds.min.z < 3f, 1f);
		Type(swipe, "wait 1.2");

		Assert.Contains(state, states);
		// The run counts as ended if either Crashing or Falling was recorded, whichever state
		// came.
		Assert.Equal(ends, states.Contains(Adventurer.MovementState.Crashing) || states.Contains(Adventurer.MovementState.Falling));
	}

	[Fact]
	public void TrippingTwiceGetsTheRunnerEatenByTheAnimals()
	{
		GameWorld world = Start();
		bool eaten = false;
		Adventurer.beginEaten += () => eaten = true;
		// The second trip comes 0.9 s after the first, and within 0.6 s more the runner must be
		// caught.
		Place(world.TripCaches[0], 1f);
		Type("wait 0.9");
		Place(world.TripCaches[0], 1f);
		Type("wait 0.6");

		Assert.True(eaten);
		Assert.Equal(Adventurer.MovementState.Crashing, State);
	}

	[Fact]
	public void AMissedTurnIsAFallThenTheVideoOfferIsDeclinedAndTheResultsCome()
	{
		Start();
		// Read before the run so the result can be shown to raise it.
		long longest = GameState.Instance.LongestRun;
		List<Adventurer.MovementState> states = new List<Adventurer.MovementState>();
		Adventurer.movementStateChanged += states.Add;
		// The offer is on screen once its notification moves to negative z. Nothing is swiped
		// here, so the first turn is missed.
		Assert.True(Until(() => VungleManager.instance.KeepRunningNotification.transform.position.z < 0f, 15f));
		string offer = Type("screen");
		string results = Type("tap NoThanksButton", "screen");

		// The recorded states are exactly fall, crash and dead, in that order.
		Assert.Equal(new[] { Adventurer.MovementState.Falling, Adventurer.MovementState.Crashing, Adventurer.MovementState.Dead }, states);
		Assert.Contains("Popup: VungleManager" + Environment.NewLine + "  buttons: KeepRunningButton, NoThanksButton", offer);
		Assert.Contains("Panel: GameOverPanel", results);
		Assert.Contains("  CurrentDistanceText: " + GameState.Instance.CurrentDistance + " m", results);
		Assert.Contains("Track: (the run is over)", results);
		Assert.True(GameState.Instance.LongestRun > longest);
		// On the results screen, the controller's A button is expected to start a new game.
		Assert.Contains("StartNewGame", Type("connect icade", "button iCadeAState"));
	}

	[Fact]
	public void TheVideoLetsTheRunGoOnOnceAndTheNextCrashEndsIt()
	{
		Start();
		// The same missed turn as above, but this time the video is accepted.
		Until(() => VungleManager.instance.KeepRunningNotification.transform.position.z < 0f, 15f);
		Type("tap KeepRunningButton");
		Assert.True(Until(() => State == Adventurer.MovementState.Running, 5f));
		long distance = GameState.Instance.CurrentDistance;
		Type("wait 3.5");

		// Another 3.5 s of running must add more than 40 m, showing the run went on.
		Assert.True(GameState.Instance.CurrentDistance > distance + 40);
		// The next end leads to ObjectivesEarnedPanel while the offer stays off screen at positive
		// z.
		Assert.True(Until(() => UIPanelManager.instance.CurrentPanel.name == "ObjectivesEarnedPanel", 10f));
		Assert.True(VungleManager.instance.KeepRunningNotification.transform.position.z > 0f);
	}

	[Fact]
	public void ADoubleTapCallsTheChopperWhichRescuesFromAFallAndTheResultsListTheObjective()
	{
		// One saved rescue; the two taps call the chopper.
		Start("ResurrectCount=1");
		Type("tap DoubleTapButton", "tap DoubleTapButton");
		// The runner still dies at the missed turn, then comes back running, which spends the
		// rescue and earns its objective.
		Assert.True(Until(() => State == Adventurer.MovementState.Dead, 10f));
		Assert.True(Until(() => State == Adventurer.MovementState.Running, 5f));

		Assert.Equal(0, GameState.Instance.ResurrectCount);
		Assert.Contains(GameState.SaveKey.Resurrect, GameState.Instance.ObjectivesLastEarned);
		Assert.True(Until(() => VungleManager.instance.KeepRunningNotification.transform.position.z < 0f, 25f));
		// Declining the video shows the earned objective first; Next then opens the results.
		string earned = Type("tap NoThanksButton", "screen", "tap Next");
		Assert.Contains("Panel: ObjectivesEarnedPanel", earned);
		Assert.Contains("  TitleText: Rescued", earned);
		Assert.Contains("Panel: GameOverPanel", earned);
	}

	[Fact]
	public void AHeadStartFliesTheRunnerOnOverTheTrack()
	{
		// A saved head start makes its button appear next to the pause button.
		Start("HeadStartCount=1");
		Assert.Contains("buttons: PauseButton, HeadStartButton", Type("screen"));
		Type("tap HeadStartButton", "wait 3");

		Assert.Equal(Adventurer.MovementState.Paragliding, State);
		Assert.Equal(0, GameState.Instance.HeadStartCount);
		Assert.Contains(GameState.SaveKey.HeadStart, GameState.Instance.ObjectivesLastEarned);
		// Three seconds of paragliding must cover 200 to 300 m; the count drops to zero and the
		// objective is earned.
		Assert.InRange(GameState.Instance.CurrentDistance, 200, 300);
		Assert.True(Until(() => State == Adventurer.MovementState.Running, 15f));
	}

	[Theory]
	[InlineData("Slide", "HatchetCount")]
	[InlineData("ForcedSlide", "HerculesCount")]
	public void AHatchetOrHerculesBreaksTheObstacleInTheWay(string obstacle, string consumable)
	{
		// With one of the consumable, the obstacle 8 m ahead breaks instead of stopping the run.
		// Its unbroken object hides, the broken one shows, and the saved count drops to 0.
		GameWorld world = Start(consumable + "=1");
		PlatformPiece piece = Place(((PrefabCache[])typeof(GameWorld).GetField(obstacle + "Caches").GetValue(world))[0], 8f);
		Type("wait 1");

		Assert.Equal(Adventurer.MovementState.Running, State);
		Assert.Equal(0, PlayerPrefs.GetInt(consumable));
		Assert.False(piece.UnbrokenObject.activeSelf);
		Assert.True(piece.BrokenObject.activeSelf);
	}

	[Fact]
	public void TheLastSpiritOfAdventureTakesItsIconWithIt()
	{
		Start("SpiritOfAdventureCount=1");
		Assert.Contains("  SoAIcon", Type("screen"));
		// The count runs down on its own during the run, and at zero the HUD icon must be gone.
		Assert.True(Until(() => GameState.Instance.SpiritOfAdventureCount == 0, 15f));

		Assert.DoesNotContain("  SoAIcon", Type("screen"));
	}

	/// <summary>
	/// Each row equips gear in slot 0 and places a piece of that kind 1 m ahead, then names the
	/// state 0.6 s later. Boots step over a trip, rocket shoes double-jump a gap, the squirrel suit
	/// still trips and brings the eagle, and the cart takes over at a stage change.
	/// </summary>
	[Theory]
	[InlineData(StoreItem.Gear.HikingBoots, "Trip", Adventurer.MovementState.Running)]
	[InlineData(StoreItem.Gear.RocketShoes, "Gap", Adventurer.MovementState.Jumping)]
	[InlineData(StoreItem.Gear.SquirrelSuit, "Trip", Adventurer.MovementState.Tripping)]
	[InlineData(StoreItem.Gear.MiningCart, "StageChange", Adventurer.MovementState.MiningCart)]
	public void GearChangesTheRun(StoreItem.Gear gear, string kind, Adventurer.MovementState after)
	{
		GameState.Instance.SetGearAtIndex(0, gear);
		GameWorld world = Start();
		Place(((PrefabCache[])typeof(GameWorld).GetField(kind + "Caches").GetValue(world))[0], 1f);
		bool rocket = gear == StoreItem.Gear.RocketShoes;
		// Only the rocket shoes swipe, once before and once after the wait. The second swipe is
		// the double jump counted in DoubleJumpCount.
		Type(rocket ? "swipe up" : "", "wait 0.6", rocket ? "swipe up" : "");

		Assert.Equal(after, State);
		Assert.Equal(rocket ? 1 : 0, GameState.Instance.DoubleJumpCount);
		// An object named Eagle must exist only with the squirrel suit.
		Assert.Equal(gear == StoreItem.Gear.SquirrelSuit, GameObject.Find("Eagle") != null);
	}

	[Theory]
	[InlineData(StoreItem.Gear.Kayak, Adventurer.MovementState.Kayak)]
	[InlineData(StoreItem.Gear.Rib, Adventurer.MovementState.Rib)]
	public void AKayakOrARibCarriesTheRunnerDownTheRiver(StoreItem.Gear gear, Adventurer.MovementState state)
	{
		GameState.Instance.SetGearAtIndex(0, gear);
		GameWorld world = Start();
		// A river start 1 m ahead must put the runner in the matching boat state after 1.8 s.
		Place(world.RiverStartCaches[0], 1f);
		Type("wait 1.8");

		Assert.Equal(state, State);
	}

	[Fact]
	public void TheGPSShowsTheTurnsAndTheMarathonNumberScoresTheDistanceMarkers()
	{
		UnityEngine.Random.seed = 5;
		GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.GPS);
		GameState.Instance.SetGearAtIndex(1, StoreItem.Gear.MarathonNumber);
		Start();
		string shown = "";
		// The screen is captured after every 0.1 s of driving until 255 m, so short-lived lines
		// are caught.
		while (GameState.Instance.CurrentDistance < 255)
		{
			Drive(0.1f);
			shown += Type("screen");
		}

		Assert.Contains("  GPSArrow", shown);
		Assert.Contains("  ItemUsedText: 750 POINTS", shown);
	}

	[Fact]
	public void AFlareCallsTheChopperWhenTheVideoOfferIsDeclined()
	{
		UnityEngine.Random.seed = 15;
		GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.Flare);
		Start();
		Assert.True(Until(() => VungleManager.instance.KeepRunningNotification.transform.position.z < 0f, 15f));
		// Declining with a flare equipped shows its message, and the chopper brings the runner
		// back to Running.
		string shown = Type("tap NoThanksButton", "wait 0.5", "screen");

		Assert.Contains("  ItemUsedText: FLARE ACTIVATED!", shown);
		Assert.True(Until(() => State == Adventurer.MovementState.Running, 5f));
	}

	// The phone's tilt steers; while a Moga is connected the game reads its stick instead.
	[Theory]
	[InlineData("")]
	[InlineData("connect moga")]
	public void TiltOrAMogasStickSteersTheRunner(string controller)
	{
		Start();
		Type(controller, "tilt 0.3", "wait 1");
		// x is read while the controller is still connected. A 0.3 tilt held for 1 s must move the
		// runner 0.5 to 2 m sideways.
		float x = Adventurer.AdventurerTransform.position.x;
		// InputManager keeps the connection in a static field, past this test's world.
		Type("disconnect moga");

		Assert.InRange(x, 0.5f, 2f);
	}

	[Theory]
	[InlineData(PowerUp.Type.MegaCoin)]
	[InlineData(PowerUp.Type.CoinMagnet)]
	[InlineData(PowerUp.Type.Boost)]
	[InlineData(PowerUp.Type.GoldenGrub)]
	public void APowerUpTheRunnerRunsIntoIsCollectedAndLeavesItsPiece(PowerUp.Type type)
	{
		GameWorld world = Start();
		List<PowerUp.Type> collected = new List<PowerUp.Type>();
		PowerUp.Collected += collected.Add;
		// MegaCoin, CoinMagnet and Boost come from pools. GoldenGrub has none, so it is
		// instantiated and its ParentCache stays null.
		PrefabCache cache = type == PowerUp.Type.MegaCoin ? world.MegaCoinCache : type == PowerUp.Type.CoinMagnet ? world.CoinMagnetCache : type == PowerUp.Type.Boost ? world.BoostCache : null;
		PlatformPiece piece = Place(world.StraightCaches[0], 3f);
		PowerUp powerUp = (cache == null ? UnityEngine.Object.Instantiate(world.GoldenGrubPrefab) as GameObject : cache.Spawn()).GetComponent<PowerUp>();
		powerUp.ParentCache = cache;
		piece.AttachedPowerUp = powerUp;
		// Parented to the piece's entry connection, 1 m up and 4 m in, so the runner reaches it
		// within the 0.5 s wait.
		powerUp.transform.parent = piece.ConnectionTransforms[0];
		powerUp.transform.localPosition = new Vector3(0f, 1f, 4f);
		Type("wait 0.5");

		Assert.Equal(new[] { type }, collected);
		Assert.Null(piece.AttachedPowerUp);
		// A pooled power-up must be back in its pool's queue. A grub is destroyed instead, so
		// !powerUp is true only for it.
		Assert.Equal(cache != null, cache != null && cache.PrefabQueue.Contains(powerUp.gameObject));
		Assert.Equal(type == PowerUp.Type.GoldenGrub, !powerUp);
		// Only the mega coin adds coins, 25 of them; each other type sets its own effect below.
		Assert.Equal(type == PowerUp.Type.MegaCoin ? 25 : 0, GameState.Instance.CurrentCoins);
		Assert.Equal(type == PowerUp.Type.CoinMagnet, Adventurer.Instance.MagnetTriggerGameObject.activeSelf);
		Assert.Equal(type == PowerUp.Type.Boost, Adventurer.Instance.IsBoostEnabled);
		Assert.Equal(type == PowerUp.Type.GoldenGrub ? 1 : 0, GameState.Instance.GrubCount);
	}

	[Fact]
	public void TheMagnetWearsOffOnce()
	{
		Start();
		int disabled = 0;
		Adventurer.magnetDisabled += () => disabled++;
		// The collect event is fired directly, with no pickup. After 3 s the magnet's end must be
		// reported exactly once.
		PowerUp.FireEventCollected(PowerUp.Type.CoinMagnet);
		Type("wait 3");

		Assert.Equal(1, disabled);
	}

	[Fact]
	public void ARescueEndsTheMagnet()
	{
		Start("ResurrectCount=1");
		GameState.Instance.CoinMagnetLevel = 10;
		bool disabled = false;
		Adventurer.magnetDisabled += () => disabled = true;
		// The magnet is active before the rescue, so its end can come from the chopper's return.
		PowerUp.FireEventCollected(PowerUp.Type.CoinMagnet);
		Type("tap DoubleTapButton", "tap DoubleTapButton");
		Assert.True(Until(() => State == Adventurer.MovementState.Dead, 10f));
		Assert.True(Until(() => State == Adventurer.MovementState.Running, 5f));

		Assert.True(disabled);
	}

	[Fact]
	public void EachPieceJoinsThePreviousOnesExitAndAfterATurnTheOnesBehindGoBackToTheirPools()
	{
		Start();
		PlatformPiece corner = NextTurn();
		// Every link up to the corner must be two-way, and the next piece's entry must sit within
		// 1 cm of this piece's exit.
		for (PlatformPiece piece = GameWorld.Instance.GetNearestPlatformToPlayer(); piece != corner; piece = piece.NextPiece)
		{
			Assert.Same(piece, piece.NextPiece.PreviousPiece);
			Assert.True((piece.NextPiece.ConnectionTransforms[0].position - piece.ConnectionTransforms[1].position).magnitude < 0.01f);
		}
		// A corner branches left or right. Its exit is connection 1 for a left branch and the last
		// connection otherwise.
		PlatformPiece branch = corner.LeftPiece ?? corner.RightPiece;
		Transform exit = corner.ConnectionTransforms[corner.LeftPiece != null ? 1 : corner.ConnectionTransforms.Length - 1];

		Assert.Same(corner, branch.PreviousPiece);
		Assert.True((branch.ConnectionTransforms[0].position - exit.position).magnitude < 0.01f);
		// The branch must face the turn: -right for a left branch, right for a right one.
		Assert.True(Vector3.Distance(corner.LeftPiece != null ? -corner.transform.right : corner.transform.right, branch.transform.forward) < 0.01f);
		// Once through the turn, the corner is unlinked from the pieces behind it and the branch
		// now faces +z.
		Drive(5f);
		Assert.Null(corner.PreviousPiece);
		Assert.True(Vector3.Distance(Vector3.forward, branch.transform.forward) < 0.01f);
	}

	[Fact]
	public void PauseHoldsTheRunAndResumeCountsDownFromThree()
	{
		Start();
		string paused = Type("tap PauseButton", "wait 1", "screen");
		// Distance read while paused must match the paused screen and be exceeded after resuming.
		long distance = GameState.Instance.CurrentDistance;
		string resumed = Type("tap ResumeButton", "screen");

		Assert.Contains("Panel: PausePanel", paused);
		Assert.Contains("  CurrentDistanceText: " + distance + " m", paused);
		Assert.Contains("  PauseCountdownText: 3", resumed);
		Assert.DoesNotContain("MeterLevel1", resumed);
		// The countdown runs with time stopped; 3 s later the time scale is back to 1.
		Assert.Equal(0f, Time.timeScale);
		Type("wait 3");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameState.Instance.CurrentDistance > distance);
		string again = Type("tap PauseButton", "tap NewGameButton", "tap QuitYesButton");
		Assert.Contains("StartNewGame", again);
		// A new game started from pause resets distance to near zero.
		Assert.InRange(GameState.Instance.CurrentDistance, 0, 2);
	}

	// A controller's Start pauses the run and resumes it (the iCade's A too): the run's panel keeps its handlers under the pause panel.
	[Theory]
	[InlineData("icade", "A")]
	[InlineData("moga", "Start")]
	public void AControllersStartPausesTheRunAndResumesIt(string controller, string resume)
	{
		Start();
		string paused = Type("connect " + controller, "button Start", "screen");
		// The resume button differs per controller; disconnecting leaves the next test without
		// one.
		string resumed = Type("button " + resume, "screen", "disconnect " + controller);

		Assert.Contains("Panel: PausePanel", paused);
		Assert.Contains("Panel: GameplayPanel", resumed);
		Assert.Contains("  PauseCountdownText: 3", resumed);
	}

	[Fact]
	public void ASkillzMatchRunsTheSeededTrackAndEndsInItsOwnResults()
	{
		GameState.Instance.IsTutorialActive = false;
		Console.SetOut(output);
		Engine.LoadScene(Scenes.Game);
		List<string>[] tracks = { new List<string>(), new List<string>() };
		for (int match = 0; match < 2; match++)
		{
			// Both matches start with seed 4321, and the linked track is recorded 0.1 s in.
			Type("wait 1", "skillz start 4321", "wait 0.1");
			for (PlatformPiece piece = GameWorld.Instance.GetNearestPlatformToPlayer(); piece != null; piece = piece.NextPiece)
				tracks[match].Add(piece.name);
			if (match == 0)
				F84SkillzManager.instance.abortMatch(false);
		}
		Assert.True(Until(() => UIPanelManager.instance.CurrentPanel.name == "SkillzGameOverPanel", 15f));

		Assert.Equal(tracks[0], tracks[1]);
		// The match's own results panel name is removed first, so the ordinary game-over panel
		// must not appear.
		Assert.DoesNotContain("GameOverPanel", Type("screen").Replace("SkillzGameOverPanel", ""));
	}

	[Fact]
	public void TheBackgroundSceneHandsTheOtherEnvironmentsPoolsToTheWorld()
	{
		GameWorld world = Start();

		Assert.True(BackgroundLoader.IsLoadingComplete);
		// Gully pools follow the five environments in order, read from the first word of each
		// prefab name.
		Assert.Equal(new[] { "Forest", "Sahara", "Jungle", "Patagonia", "Swamp" }, Array.ConvertAll(world.GullyStraightCaches, c => c.Prefab.name.Split(' ')[0]));
		Assert.DoesNotContain(null, world.StraightCaches);
		Assert.DoesNotContain(null, world.TreesCaches);
		Assert.Equal("Patagonia PatagoniaPillar", world.PatagoniaPillarCache.Prefab.name);
		Assert.Equal(17, Adventurer.Instance.ParachuteTextures.Length);
	}

	[Fact]
	public void TheCacheBakerBuildsALoaderWithEveryPoolFilled()
	{
		GameObject straight = Engine.MakePrefab(new GameObject("Straight"));
		Engine.LoadScene(() =>
		{
			CacheBaker baker = new GameObject("CacheBaker").AddComponent<CacheBaker>();
			// Every GameObject[] field gets the straight prefab in slot 0 and null in the other
			// four, so only first-environment pools are built.
			foreach (System.Reflection.FieldInfo field in typeof(CacheBaker).GetFields())
				if (field.FieldType == typeof(GameObject[]))
					field.SetValue(baker, new[] { straight, null, null, null, null });
			baker.JungleWaterfallPrefab = straight;
			baker.PatagoniaPillarPrefab = straight;
		});
		// One frame lets the baker build the object named BackgroundLoader.
		Engine.Frame();
		BackgroundLoader loader = GameObject.Find("BackgroundLoader").GetComponent<BackgroundLoader>();

		// There are 40 baked straights, and a null prefab leaves its pool null. The pillar pool
		// queues 4 copies, pools sit under the loader, and baked copies are inactive.
		Assert.Equal(40, loader.StraightCaches[0].InitialObjects.Count);
		Assert.Null(loader.StraightCaches[1]);
		Assert.Equal(4, loader.PatagoniaPillarCache.PrefabQueue.Count);
		Assert.Equal(loader.transform, loader.GullyExitCaches[0].transform.parent);
		Assert.False(loader.TreesCaches[0].InitialObjects[0].activeSelf);
	}
}
