using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The run, as the gameplay scene and its prefabs held it: GameWorld with its track pieces and pools, the runner and his
// character meshes (Resources "AdventurerMesh-<id>"), the camera rig, the chopper, the eagle, the chasing animals, the
// coins and power-ups; the other environments' pools in "BackgroundLoadingScene"; the HUD and the pause panel.
public static partial class Scenes
{
	/// <summary>
	/// The slope of Incline, InclineLeft and InclineRight. A 10 m piece of it drops about 6.26 m
	/// over 7.80 m of z.
	/// </summary>
	const float InclineAngle = 38.72f;
	/// <summary>
	/// These indices are used as numbers elsewhere: 0 is the Forest, whose Platforms pools live in
	/// the gameplay scene; 2 and 3 appear in Background; 3 marks toboggan bridges; 4 gets gators.
	/// Reordering breaks those. Every PrefabCache[] and FloorTextures array is this long.
	/// </summary>
	static readonly string[] Environments = { "Forest", "Sahara", "Jungle", "Patagonia", "Swamp" };
	// The pieces of each environment's Platforms stage (the Forest's in the gameplay scene, the others' in the background
	// scene), then those of the other stages and the scenery, all in the background scene; each named by its pools' field.
	static readonly string[] PlatformPieces = { "Straight", "CornerRight", "CornerLeft", "Intersection", "Jump", "Slide", "ForcedSlide", "Gap", "RunningLog", "Trip" };
	/// <summary>
	/// Each name needs a "&lt;name&gt;Caches" field on GameWorld or BackgroundLoader. GetField
	/// returns null for a missing one, and the lookup then throws.
	/// </summary>
	static readonly string[] StagePieces =
	{
		"GullyStraight", "GullyStraight2", "GullyRight", "GullyLeft", "GullyIntersection", "GullyJumpAndSlide", "EdgeLeft", "EdgeRight",
		"StageChange", "Stampede", "InclineStart", "InclineEnd", "Incline", "InclineLeft", "InclineRight", "GullyExit", "BaseJumpStart",
		"BaseJumpEnd", "BaseJumpStraight", "BaseJumpWaterfall", "BaseJumpDouble", "BaseJumpDouble2", "River", "River2", "RiverStart",
		"RiverEnd", "RiverCrocLeft", "RiverCrocRight", "RiverOverhead"
	};
	static readonly string[] Scenery = { "Trees", "GiantRock", "Dune" };
	// The character clips the Adventurer plays (looping ones first), and the in-run music sets (TagSets 0-3).
	static readonly string[] RunnerClips = { "run", "slide", "slideleft", "slideright", "tiltleft", "tiltright", "tiltforward", "tiltbackward",
		"basejumping", "miningcart", "tobstand", "kayak", "boatstraight", "swim", "ropehang", "sit", "flip", "jump", "trip", "slideenter", "fall" };
	/// <summary>
	/// The loop in RunWorld adds clips only for the first three sets (RunMusicJungle,
	/// RunMusicSahara, RunMusicSwamp) and none for "Set1".
	/// </summary>
	static readonly string[] MusicSets = { "Jungle", "Sahara", "Swamp", "Set1" };

	static partial void World(Transform panels, GameObject music)
	{
		GameWorld world = RunWorld();
		// The HUD was active when the scene loaded (its Start takes the game's state before the first run starts).
		Transform hud = panels.Find("GameplayPanel");
		PanelsStarted.Add(Make("RunPanelsStarted"), panels.GetComponent<UIPanelManager>(), true, new[] { hud.gameObject });
		GameplayPanel gameplay = hud.gameObject.AddComponent<GameplayPanel>();
		RunHud(gameplay, world, "OnBackPressed");
		// This runs after RunHud, which makes the meter levels, the tutorial arrow and the icons
		// that the loops below label.
		gameplay.LevelTextBG = Node("LevelTextBG", hud);
		// The coin meter, the swipe arrow and the icons carry a short text, for screen to show them when they are up.
		for (int i = 0; i < 4; i++)
			gameplay.MeterLevelGameObjects[i].AddComponent<SpriteText>().Text = "[coin meter " + i + "]";
		gameplay.TutorialArrow.AddComponent<SpriteText>().Text = "[swipe arrow]";
		string[] icons =
		{
			"HelicopterIcon", "[chopper]", "HelicopterPlusIcon", "[super chopper]", "HelicopterPulse", "[chopper flying over]", "IconRun", "[running]",
			"IconSlide", "[sliding]", "IconJump", "[jumping]", "IconDeath", "[down]", "ZenModeGameObject", "[training]", "coinCounterBG", "",
			"HatchetIcon", "[hatchet]", "SoAIcon", "[spirit of adventure]", "HerculesIcon", "[hercules]", "TreasureArrowLeft", "[treasure to the left]",
			"TreasureArrowRight", "[treasure to the right]", "GPSArrowLeft", "[GPS: left]", "GPSArrowRight", "[GPS: right]"
		};
		// The array holds pairs of field name and text. Each name must be one RunHud set on this
		// panel; coinCounterBG gets an empty text.
		for (int i = 0; i < icons.Length; i += 2)
			((GameObject)typeof(GameplayPanel).GetField(icons[i]).GetValue(gameplay)).AddComponent<SpriteText>().Text = icons[i + 1];

		Transform pause = panels.Find("PausePanel");
		PausePanel pausePanel = pause.gameObject.AddComponent<PausePanel>();
		pausePanel.CurrentScoreText = Text(pause, "CurrentScoreText", "");
		pausePanel.CurrentDistanceText = Text(pause, "CurrentDistanceText", "");
		pausePanel.CurrentCoinsText = Text(pause, "CurrentCoinsText", "");
		pausePanel.NextObjective = Node("NextObjective", pause).AddComponent<ObjectiveItem>();
		pausePanel.NextObjective.TitleText = Text(pausePanel.NextObjective.transform, "NextObjectiveTitle", "");
		pausePanel.NextObjective.DescriptionText = Text(pausePanel.NextObjective.transform, "NextObjectiveDescription", "");
		pausePanel.NextObjective.Icons = new[] { Node("Locked", pausePanel.NextObjective.transform), Node("Badge", pausePanel.NextObjective.transform) };
		Button(pause, "ResumeButton", pausePanel, "OnBackPressed");
		pausePanel.NewGameButtonTransform = Button(pause, "NewGameButton", pausePanel, "OnNewGamePressed").transform;
		Button(pause, "MainMenuButton", pausePanel, "OnMainMenuPressed");
		pausePanel.QuitPopup = Node("QuitPopup", pause);
		pausePanel.QuitText = Text(pausePanel.QuitPopup.transform, "QuitText", "");
		pausePanel.QuitTextHeader = Text(pausePanel.QuitPopup.transform, "QuitTextHeader", "");
		Button(pausePanel.QuitPopup.transform, "QuitYesButton", pausePanel, "OnQuitConfirmed");
		Button(pausePanel.QuitPopup.transform, "QuitNoButton", pausePanel, "OnQuitCancelled");
		KeepRunningOffer();
	}

	// The keep-running offer after a death (both builds'): a video for another go, or no thanks.
	static void KeepRunningOffer()
	{
		VungleManager vungle = GameObject.Find("VungleManager").GetComponent<VungleManager>();
		vungle.KeepRunningNotification = Node("KeepRunningNotification", vungle.transform);
		vungle.KeepRunningNotification.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		Text(vungle.KeepRunningNotification.transform, "KeepRunningText", "").gameObject.AddComponent<SpriteTextLocalization>().key = "KeepRunning.Offer";
		vungle.KeepRunningMeterFill = Node("KeepRunningMeterFill", vungle.KeepRunningNotification.transform);
		Button(vungle.KeepRunningNotification.transform, "KeepRunningButton", vungle, "AcceptKeepRunningNotification");
		Button(vungle.KeepRunningNotification.transform, "NoThanksButton", vungle, "DeclineKeepRunningNotification");
	}

	// The run's HUD, both builds' (their panels' scripts, GameplayPanel and FacebookGameplayPanel, have these fields): score,
	// coins and the coin meter, tutorial, distance marker, boosts, icons, and the pause button, which calls pauseMethod.
	static void RunHud(MonoBehaviour panel, GameWorld world, string pauseMethod)
	{
		// dynamic lets one body fill both panel types, which share these field names but no
		// declared type. A missing field fails only at run time.
		dynamic hud = panel;
		Transform t = panel.transform;
		hud.ScoreText = Text(t, "ScoreText", "");
		hud.CoinText = Text(t, "CoinText", "");
		hud.LevelText = Text(t, "LevelText", "");
		hud.RadialMeterGameObject = Node("RadialMeter", t);
		hud.MeterLevelGameObjects = new GameObject[4];
		for (int i = 0; i < 4; i++)
			hud.MeterLevelGameObjects[i] = Node("MeterLevel" + i, hud.RadialMeterGameObject.transform);
		hud.MaskAnimation = Clips(Node("Mask", hud.RadialMeterGameObject.transform), "Mask");
		hud.MeterParticles = Node("MeterParticles", t).AddComponent<ParticleSystem>();
		hud.TutorialGameObjects = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			hud.TutorialGameObjects[i] = Text(t, "Tutorial" + i, "").gameObject;
			hud.TutorialGameObjects[i].AddComponent<SpriteTextLocalization>().key = "Tutorial." + i;
		}
		hud.TutorialArrow = Node("TutorialArrow", t);
		hud.DistanceMarkerTransform = Node("DistanceMarker", t).transform;
		// The marker floats 3 above its parent.
		hud.DistanceMarkerTransform.localPosition = new Vector3(0f, 3f, 0f);
		hud.DistanceMarkerText = Text(hud.DistanceMarkerTransform, "DistanceMarkerText", "");
		hud.PauseCountdownText = Text(t, "PauseCountdownText", "");
		hud.PauseButton = Button(t, "PauseButton", panel, pauseMethod).gameObject;
		hud.SuperBoost = Button(t, "HeadStartButton", panel, "OnSuperBoostPressed").gameObject;
		hud.MegaBoost = Button(t, "SuperHeadStartButton", panel, "OnMegaBoostPressed").gameObject;
		hud.ItemUsedTitleText = Text(t, "ItemUsedTitleText", "");
		hud.ItemUsedText = Text(t, "ItemUsedText", "");
		foreach (string icon in new[] { "HelicopterIcon", "HelicopterPlusIcon", "HelicopterPulse", "IconRun", "IconSlide", "IconJump", "IconDeath",
			"ZenModeGameObject", "coinCounterBG", "HatchetIcon", "SoAIcon", "HerculesIcon", "TreasureArrowLeft", "TreasureArrowRight", "GPSArrowLeft", "GPSArrowRight" })
			panel.GetType().GetField(icon).SetValue(panel, Node(icon, t));
		hud.chopper = world.adventurer.chopper;
		hud.WorldCameraGameObject = world.CameraTransform.gameObject;
		hud.GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
	}

	// The run's world, without the build's panels (the Facebook build's gameplay scene builds it too): GameWorld, the runner,
	// the chopper, the eagle, the animals, the coins; the background scene registered. Returns GameWorld.
	public static GameWorld RunWorld()
	{
		Engine.RegisterScene("BackgroundLoadingScene", Background);
		// This is a static flag. It is reset each time the run world is built, so the background
		// pools count as not yet loaded.
		BackgroundLoader.IsLoadingComplete = false;
		MusicManager music = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		// The clips are added only while TagSets has fewer than four sets, so building the world
		// again does not add them twice.
		if (music.TagSets.Length < MusicSets.Length)
		{
			List<ManagedAudioClip> clips = new List<ManagedAudioClip>(music.Clips);
			for (int i = 0; i < MusicSets.Length - 1; i++)
				clips.Add(new ManagedAudioClip(Clip("RunMusic" + MusicSets[i], 90f), MusicSets[i], 1));
			music.TagSets = MusicSets;
			music.Clips = clips.ToArray();
		}

		// The camera rig: the world turns under Origin, the camera swings on CameraOrigin.
		Transform origin = Node("Origin", null).transform;
		Transform cameraOrigin = Node("CameraOrigin", null).transform;
		Camera camera = Camera.main;
		// The camera sits 2.5 up and 5 behind CameraOrigin, tilted 20 degrees down.
		camera.transform.parent = cameraOrigin;
		camera.transform.localPosition = new Vector3(0f, 2.5f, -5f);
		camera.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
		Clips(camera.gameObject, "CameraCrash");

		GameObject worldObject = Node("GameWorld", origin);
		GameWorld world = worldObject.AddComponent<GameWorld>();
		world.Origin = origin;
		world.CameraOrigin = cameraOrigin;
		world.CameraTransform = camera.transform;
		world.GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
		world.PlatformContainerTransform = Node("Platforms", worldObject.transform).transform;
		world.CoinTargetTransform = Node("CoinTarget", null).transform;
		world.CoinTargetTransform.position = new Vector3(2.5f, 4.5f, 1f);
		// Two water planes, 100 m apart along z.
		world.WaterTransforms = new[] { Node("Water", null).transform, Node("Water2", null).transform };
		world.WaterTransforms[0].position = new Vector3(0f, -0.5f, 0f);
		world.WaterTransforms[1].position = new Vector3(0f, -0.5f, 100f);
		// One colour per environment, in Environments order.
		world.EnvironmentColors = new[] { new Color(0.5f, 0.7f, 0.5f), new Color(0.9f, 0.8f, 0.6f), new Color(0.3f, 0.6f, 0.4f), new Color(0.8f, 0.9f, 1f), new Color(0.4f, 0.5f, 0.3f) };
		world.FloorTextures = new Texture[Environments.Length];
		// Only the Forest floor is set here; Background fills all five of its own.
		world.FloorTextures[0] = Texture("ForestFloor");
		world.AnimalsTransform = Node("Animals", null).transform;
		GameObject bear = Node("Bear", world.AnimalsTransform);
		Animation chase = Clips(bear, "run");
		// An AnimationEvent calls a method on the animated object's components, so its receiver
		// (SndAnimationEvent) sits on the bear itself. The event fires half a second into each
		// loop.
		chase["run"].wrapMode = WrapMode.Loop;
		chase.clip.AddEvent(new AnimationEvent { functionName = "FireAudioMgrOne", time = 0.5f });
		SndAnimationEvent growl = bear.AddComponent<SndAnimationEvent>();
		growl.SndSingle = Clip("BearGrowl", 1f);
		growl.SndVolume = 1f;

		// Every pool field holds one per environment; the Forest's Platforms pools are here, the others come with the
		// background scene. The pools start empty and grow as the track asks.
		Transform caches = Node("Caches", null).transform;
		// Every PrefabCache[] field gets five slots, and only index 0 is filled here. The other
		// slots are never filled by this method.
		foreach (FieldInfo field in typeof(GameWorld).GetFields())
			if (field.FieldType == typeof(PrefabCache[]))
				field.SetValue(world, new PrefabCache[Environments.Length]);
		foreach (string kind in PlatformPieces)
			((PrefabCache[])typeof(GameWorld).GetField(kind + "Caches").GetValue(world))[0] = Cache(caches, Piece(0, kind));
		foreach (string kind in Scenery)
			((PrefabCache[])typeof(GameWorld).GetField(kind + "Caches").GetValue(world))[0] = Cache(caches, Prop(0, kind));
		world.CaveCache = Cache(caches, Piece(0, "Cave"));
		world.ForestLoadingGapCache = Cache(caches, Piece(0, "LoadingGap"));
		world.ForestPlatformWaterfallCache = Cache(caches, Piece(0, "PlatformWaterfall"));
		world.MegaCoinCache = Cache(caches, PowerUpPrefab("MegaCoin", PowerUp.Type.MegaCoin));
		world.CoinMagnetCache = Cache(caches, PowerUpPrefab("CoinMagnet", PowerUp.Type.CoinMagnet));
		world.BoostCache = Cache(caches, PowerUpPrefab("Boost", PowerUp.Type.Boost));
		world.GoldenGrubPrefab = PowerUpPrefab("GoldenGrub", PowerUp.Type.GoldenGrub);
		GameObject marker = Node("DistanceMarker", null);
		marker.AddComponent<ScoreMarker>().ScoreText = Text(marker.transform, "MarkerText", "");
		world.HighScoreMarkerPrefab = Engine.MakePrefab(marker);

		world.collectibleSpawner = Coins();
		world.adventurer = Runner();
		Eagle();
		return world;
	}

	// The coin pools: three colours, each with its parked coins (the scene's pre-made ones, their colliders off).
	static CollectibleSpawner Coins()
	{
		CollectibleSpawner spawner = Node("CollectibleSpawner", null).AddComponent<CollectibleSpawner>();
		spawner.collectibleList = new List<GameObject>();
		List<GameObject>[] pooled = { spawner.initialYellowList = new List<GameObject>(), spawner.initialRedList = new List<GameObject>(), spawner.initialBlueList = new List<GameObject>() };
		// Pool sizes per colour are 128, 64 and 42. Index c is both Collectible.Type c and the
		// order of the Yellow, Red and Blue fields set below.
		int[] sizes = { 128, 64, 42 };
		GameObject[] prefabs = new GameObject[3];
		for (int c = 0; c < 3; c++)
		{
			spawner.queueTransforms[c] = Node(((Collectible.Type)c) + "Coins", spawner.transform).transform;
			GameObject coin = Node(((Collectible.Type)c) + "Coin", null, "Coin");
			Collectible collectible = coin.AddComponent<Collectible>();
			collectible.CollectibleType = (Collectible.Type)c;
			collectible.HoverAnimation = Clips(coin, "CollectibleHover");
			collectible.CollectibleCollider = Box(coin.transform, null, "Coin", Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f), Quaternion.identity);
			collectible.CacheTransform = spawner.queueTransforms[c];
			Node("CoinMesh", coin.transform).AddComponent<MeshRenderer>().gameObject.layer = 10;
			prefabs[c] = Engine.MakePrefab(coin);
			for (int i = 0; i < sizes[c]; i++)
			{
				GameObject copy = Object.Instantiate(prefabs[c]) as GameObject;
				copy.transform.parent = spawner.queueTransforms[c];
				// Each parked coin gets its own spot far from the track: coin 5 sits at (1005,
				// 1005, -1005).
				copy.transform.position = new Vector3(1000f + i, 1000f + i, -1000f - i);
				// The collider is off so a parked coin cannot be picked up.
				copy.GetComponent<Collectible>().CollectibleCollider.enabled = false;
				pooled[c].Add(copy);
				spawner.collectibleList.Add(copy);
			}
		}
		spawner.YellowPrefab = prefabs[0];
		spawner.RedPrefab = prefabs[1];
		spawner.BluePrefab = prefabs[2];
		return spawner;
	}

	// The runner: his body, collider and sounds, the magnet's reach ahead of him, the props he switches, the chopper that
	// rescues him; his characters' meshes registered as Resources. He has no child until his mesh is loaded (child 0).
	static Adventurer Runner()
	{
		GameObject body = Node("Adventurer", null, "Player");
		body.AddComponent<Rigidbody>().useGravity = false;
		body.AddComponent<BoxCollider>();
		body.AddComponent<AudioSource>();
		Adventurer runner = body.AddComponent<Adventurer>();
		runner.cameraAnimation = Camera.main.GetComponent<Animation>();
		runner.MagnetParticleGameObject = Node("MagnetParticles", null);
		runner.BoostParticleGameObject = Node("BoostParticles", null);
		for (int i = 0; i < 2; i++)
		{
			Node("Sparkle" + i, runner.MagnetParticleGameObject.transform).AddComponent<ParticleSystem>();
			Node("Flame" + i, runner.BoostParticleGameObject.transform).AddComponent<ParticleSystem>();
		}
		runner.MagnetTriggerGameObject = Node("MagnetTrigger", null);
		runner.MagnetTriggerGameObject.AddComponent<Magnet>();
		// Unity sends collision and trigger messages only when one side has a rigidbody. Being
		// kinematic, this one moves with its object without physics acting on it.
		runner.MagnetTriggerGameObject.AddComponent<Rigidbody>().isKinematic = true;
		// The reach is 8 wide, 6 tall and 15 deep, centred 9 ahead. It spans z 1.5 to 16.5 and x
		// -4 to 4.
		Box(runner.MagnetTriggerGameObject.transform, null, "Untagged", new Vector3(0f, 1f, 9f), new Vector3(8f, 6f, 15f), Quaternion.identity);
		runner.ParachuteMesh = Node("ParachuteMesh", null);
		Clips(runner.ParachuteMesh, "open", "close");
		runner.ParachuteRenderer = runner.ParachuteMesh.AddComponent<MeshRenderer>();
		runner.MiningCart = Node("MiningCart", null);
		runner.MiningCart.AddComponent<MiningCart>();
		Clips(runner.MiningCart, "MiningCart-Idle", "MiningCart-Falling");

		GameObject chopperObject = Node("Chopper", null);
		iTweenPath path = chopperObject.AddComponent<iTweenPath>();
		path.pathName = "ChopperPath";
		// The chopper comes in 12 up and 15 behind, drops to 5 over the runner, and leaves 12 up
		// and 20 ahead.
		path.nodes = new List<Vector3> { new Vector3(0f, 12f, -15f), new Vector3(0f, 5f, 0f), new Vector3(0f, 12f, 20f) };
		Chopper chopper = chopperObject.AddComponent<Chopper>();
		chopper.ChopperPath = path;
		chopper.ChopperMeshObject = Node("ChopperMesh", chopperObject.transform);
		chopper.HangTransform = Node("Hang", chopperObject.transform).transform;
		chopper.HangTransform.localPosition = new Vector3(0f, -3f, 0f);
		runner.chopper = chopper;

		// Ten meshes, ids 0 to 9, one for each of the store's ten character names.
		for (int id = 0; id < 10; id++)
			Resources.Register("AdventurerMesh-" + id, Character(id));
		return runner;
	}

	// A character's mesh: the animated body (its clips, with the paddling and swimming sound events), the rig the magnet
	// and boost sparkles ride on, and the props; the gliding character (6) has a jetpack.
	static GameObject Character(int id)
	{
		GameObject root = Node("AdventurerMesh-" + id, null);
		AdventurerMesh mesh = root.AddComponent<AdventurerMesh>();
		mesh.ZennoroMesh = Node("Zennoro", root.transform);
		mesh.ZennoroRenderer = mesh.ZennoroMesh.AddComponent<SkinnedMeshRenderer>();
		Animation animation = Clips(mesh.ZennoroMesh, RunnerClips);
		for (int i = 0; i < RunnerClips.Length; i++)
			animation[RunnerClips[i]].wrapMode = i < 16 ? WrapMode.Loop : WrapMode.Once;
		// Clips are one second long (see Clips); the trip is cut to 0.8 s.
		animation["trip"].clip.length = 0.8f;
		animation["swim"].clip.AddEvent(new AnimationEvent { functionName = "SndSwim", time = 0.5f });
		// The left paddle sounds at a quarter of the one-second loop, the right at three quarters.
		animation["kayak"].clip.AddEvent(new AnimationEvent { functionName = "SndLeftPaddle", time = 0.25f });
		animation["kayak"].clip.AddEvent(new AnimationEvent { functionName = "SndRightPaddle", time = 0.75f });
		animation["boatstraight"].clip.AddEvent(new AnimationEvent { functionName = "SndPaddle", time = 0.5f });
		mesh.ZennoroMesh.AddComponent<SndAdventurerAnim>();
		Transform rig = mesh.ZennoroMesh.transform;
		foreach (string bone in new[] { "MAIN_CTRL", "The_Rig:Rig_Tron_01:transform1", "The_Rig:Rig_Tron_01:M_Spine_01", "The_Rig:Rig_Tron_01:M_Spine_02" })
			rig = Node(bone, rig).transform;
		mesh.RocketBoots = Node("RocketBoots", root.transform);
		mesh.RocketBootLeftFlames = Node("LeftFlames", mesh.RocketBoots.transform);
		mesh.RocketBootRightFlames = Node("RightFlames", mesh.RocketBoots.transform);
		mesh.MarathonNumber = Node("MarathonNumber", root.transform);
		mesh.KayakPaddle = Node("KayakPaddle", root.transform);
		mesh.Torch = Node("Torch", root.transform);
		mesh.IceAxes = new[] { Node("IceAxeLeft", root.transform), Node("IceAxeRight", root.transform) };
		mesh.Surfboard = Node("Surfboard", root.transform);
		Renderer jetpack = null;
		if (id == 6)
		{
			jetpack = Node("Jetpack", root.transform).AddComponent<MeshRenderer>();
			mesh.JetpackParticleSystems = new[] { Node("JetLeft", jetpack.transform).AddComponent<ParticleSystem>(), Node("JetRight", jetpack.transform).AddComponent<ParticleSystem>() };
		}
		// Only these props start hidden; the rocket boots, the marathon number and the paddle stay
		// active.
		foreach (GameObject prop in new[] { mesh.Torch, mesh.IceAxes[0], mesh.IceAxes[1], mesh.Surfboard })
			prop.SetActive(false);
		Engine.MakePrefab(root);
		mesh.JetpackRenderer = jetpack;
		mesh.ExtraItem = null;
		return root;
	}

	// The squirrel suit's eagle: in a base jump its collider spots the eagle coins beside the runner, out of his reach. It is
	// tagged as the power-ups are, for the runner to pass through it when it dives for one.
	static void Eagle()
	{
		GameObject eagleObject = Node("Eagle", null, "Power");
		// Disabled at the start. It is 12 m across, so it reaches 6 m to each side.
		Box(eagleObject.transform, null, "Untagged", Vector3.zero, new Vector3(12f, 1f, 1f), Quaternion.identity).enabled = false;
		Clips(Node("EagleMesh", eagleObject.transform), "fly", "glide", "dive");
		eagleObject.AddComponent<Eagle>();
	}

	// The background scene: the loader with every environment's pools (the Forest's Platforms pools stay in the gameplay
	// scene), the floor and parachute-flag textures.
	static void Background()
	{
		BackgroundLoader loader = Node("BackgroundLoader", null).AddComponent<BackgroundLoader>();
		foreach (FieldInfo field in typeof(BackgroundLoader).GetFields())
			if (field.FieldType == typeof(PrefabCache[]))
				field.SetValue(loader, new PrefabCache[Environments.Length]);
		loader.FloorTextures = new Texture[Environments.Length];
		for (int e = 0; e < Environments.Length; e++)
		{
			loader.FloorTextures[e] = Texture(Environments[e] + "Floor");
			// The Forest's Platforms pieces and its scenery are in the gameplay scene, so index 0
			// gets only the stage pieces here.
			foreach (string kind in e == 0 ? StagePieces : PlatformPieces.Concat(StagePieces))
				((PrefabCache[])typeof(BackgroundLoader).GetField(kind + "Caches").GetValue(loader))[e] = Cache(loader.transform, Piece(e, kind));
			if (e > 0)
				foreach (string kind in Scenery)
					((PrefabCache[])typeof(BackgroundLoader).GetField(kind + "Caches").GetValue(loader))[e] = Cache(loader.transform, Prop(e, kind));
		}
		loader.JungleWaterfallCache = Cache(loader.transform, Piece(2, "JungleWaterfall"));
		loader.PatagoniaPillarCache = Cache(loader.transform, Piece(3, "PatagoniaPillar"));
		// One texture per flag key, FlagDefault to FlagUSA inclusive, each named by its key.
		loader.ParachuteTextures = new Texture[GameState.SaveKey.FlagUSA - GameState.SaveKey.FlagDefault + 1];
		for (int i = 0; i < loader.ParachuteTextures.Length; i++)
			loader.ParachuteTextures[i] = Texture((GameState.SaveKey.FlagDefault + i).ToString());
	}

	static PrefabCache Cache(Transform parent, GameObject prefab)
	{
		// Named after the prefab, e.g. "Cache-Sahara Gap".
		PrefabCache cache = Node("Cache-" + prefab.name, parent).AddComponent<PrefabCache>();
		cache.Prefab = prefab;
		cache.InitialObjects = new List<GameObject>();
		return cache;
	}

	// A track piece of environment env: its type, its connection points (entry, then exits), what is on it. A piece runs
	// along its z (10 m; an incline slopes down, a base jump falls); a turn's root is where it turns, 5 m past its entry.
	static GameObject Piece(int env, string kind)
	{
		GameObject root = Node(Environments[env] + " " + kind, null);
		Transform t = root.transform;
		PlatformPiece piece = root.AddComponent<PlatformPiece>();
		PlatformPiece.PlatformType type = PlatformPiece.PlatformType.Straight;
		// Incline, InclineLeft and InclineRight are sloped by InclineAngle. Every base jump piece
		// but BaseJumpStart is turned 90 degrees, so its z runs straight down. The rest are flat.
		Quaternion frame = kind.StartsWith("Incline") && kind != "InclineStart" && kind != "InclineEnd" ? Quaternion.Euler(InclineAngle, 0f, 0f)
			: kind.StartsWith("BaseJump") && kind != "BaseJumpStart" ? Quaternion.Euler(90f, 0f, 0f) : Quaternion.identity;
		float length = kind == "Cave" ? 30f : 10f;
		// The cave is 30 m long with its entry 20 m behind its root, so its exit lands at z 10.
		List<Vector3> connections = new List<Vector3> { kind == "Cave" ? new Vector3(0f, 0f, -20f) : Vector3.zero };
		List<BoxCollider> deadly = new List<BoxCollider>();
		GameObject bridge = null, track = null, unbroken = null, broken = null, exploding = null;
		bool gully = kind.StartsWith("Gully") || kind.StartsWith("Edge") || kind == "StageChange" || kind == "Stampede";
		switch (kind)
		{
			case "CornerLeft":
			case "GullyLeft":
			case "CornerRight":
			case "GullyRight":
			case "Intersection":
			case "GullyIntersection":
				// Left is added before right, so an intersection's Connection1 is its left exit
				// and Connection2 its right.
				bool left = !kind.EndsWith("Right"), right = !kind.EndsWith("Left");
				type = left && right ? PlatformPiece.PlatformType.Intersection : left ? PlatformPiece.PlatformType.CornerLeft : PlatformPiece.PlatformType.CornerRight;
				connections[0] = new Vector3(0f, 0f, -5f);
				if (left)
					connections.Add(new Vector3(-5f, 0f, 0f));
				if (right)
					connections.Add(new Vector3(5f, 0f, 0f));
				// The turn trigger spans z -20 to 2: from 15 m before the entry to 2 m past the
				// turn.
				Box(t, "TurnTrigger", gully ? "Gully" : "Untagged", new Vector3(0f, 1f, -9f), new Vector3(5f, 3f, 22f), frame);
				break;
			case "Jump":
			case "RunningLog":
			case "Stampede":
				type = kind == "Stampede" ? PlatformPiece.PlatformType.Stampede : PlatformPiece.PlatformType.Jump;
				deadly.Add(Box(t, kind == "Stampede" ? "Herd" : "Log", "Deadly", new Vector3(0f, 0.25f, 5f), new Vector3(5f, 0.7f, 1.5f), frame));
				if (kind == "Stampede")
					Herd(root, env);
				break;
			case "Slide":
			case "ForcedSlide":
			case "GullyJumpAndSlide":
			case "BaseJumpDouble":
			case "BaseJumpDouble2":
			case "RiverCrocLeft":
			case "RiverCrocRight":
			case "RiverOverhead":
			case "PatagoniaPillar":
				Vector3[] boxes = Obstacles(kind);
				for (int i = 0; i < boxes.Length; i += 2)
					deadly.Add(Box(t, kind + (i / 2), "Deadly", boxes[i], boxes[i + 1], frame));
				if (kind.StartsWith("BaseJump"))
					type = PlatformPiece.PlatformType.StraightNoCoins;
				else if (kind == "GullyJumpAndSlide")
					type = PlatformPiece.PlatformType.SlideAndJump;
				else if (kind == "PatagoniaPillar")
				{
					type = PlatformPiece.PlatformType.Divider;
					Box(t, "DivL", "DivL", new Vector3(-1.5f, 1f, 1f), new Vector3(2f, 3f, 1f), frame);
					Box(t, "DivR", "DivR", new Vector3(1.5f, 1f, 1f), new Vector3(2f, 3f, 1f), frame);
					Box(t, "DivEnd", "DivEnd", new Vector3(0f, 1f, 9.5f), new Vector3(5f, 3f, 1f), frame);
				}
				else if (kind.EndsWith("Slide"))
				{
					Box(t, "SlideBox", "Slide", new Vector3(0f, 1f, 1.5f), new Vector3(5f, 2f, 5f), frame);
					unbroken = Node(kind == "Slide" ? "FallenTree" : "RockArch", t);
					broken = Node("Broken", t);
					exploding = Node("Exploding", t);
					Clips(exploding, "break");
				}
				break;
			case "Gap":
				type = PlatformPiece.PlatformType.Gap;
				deadly.Add(Box(t, "Gap", "Gap", new Vector3(0f, -0.4f, 5f), new Vector3(5f, 1.2f, 4f), frame));
				bridge = Node("Bridge", t);
				Clips(bridge, "break");
				break;
			case "Trip":
				deadly.Add(Box(t, "Root", "Trip", new Vector3(0f, 0f, 5f), new Vector3(5f, 0.6f, 1f), frame));
				break;
			case "EdgeLeft":
			case "EdgeRight":
			case "InclineLeft":
			case "InclineRight":
				bool onLeft = kind.EndsWith("Left");
				type = kind.StartsWith("Edge") ? (onLeft ? PlatformPiece.PlatformType.LedgeLeft : PlatformPiece.PlatformType.LedgeRight)
					: (onLeft ? PlatformPiece.PlatformType.InclineLedgeLeft : PlatformPiece.PlatformType.InclineLedgeRight);
				// EdgeLeft's drop spans x -0.5 to 2.5; the right-hand pieces mirror it.
				deadly.Add(Box(t, "Drop", "Gap", new Vector3(onLeft ? 1f : -1f, -0.4f, 5f), new Vector3(3f, 1.2f, 10f), frame));
				break;
			case "Incline":
				type = PlatformPiece.PlatformType.Incline;
				break;
			case "BaseJumpStraight":
				type = PlatformPiece.PlatformType.BaseJumpStraight;
				piece.CanHaveEagleCoin = true;
				length = 15f;
				break;
			case "BaseJumpWaterfall":
				type = PlatformPiece.PlatformType.StraightNoCoins;
				length = 15f;
				break;
			case "StageChange":
			case "GullyExit":
			case "LoadingGap":
			case "RiverStart":
			case "RiverEnd":
				// River pieces tag their collider with their own kind and leave the root untagged.
				// RiverStart's collider covers the whole piece, z 0 to 10.
				string tag = kind == "StageChange" ? "Enter" : kind == "GullyExit" ? "Exit" : kind == "LoadingGap" ? "Loading" : kind;
				root.tag = kind.StartsWith("River") ? "Untagged" : tag;
				Box(t, tag + "Collider", tag, new Vector3(0f, 1f, kind == "RiverEnd" ? 8f : kind == "RiverStart" ? 5f : 2f), new Vector3(5f, 3f, kind == "RiverStart" ? 10f : 1f), frame);
				if (kind == "RiverStart")
					type = PlatformPiece.PlatformType.StraightNoCoins;
				break;
			case "InclineStart":
			case "InclineEnd":
			case "BaseJumpStart":
			case "BaseJumpEnd":
				// The trigger on the root, with the pivot the world turns about as a child: Connection1 (the exit) where the
				// slope or the fall begins, Connection0 (the entry) where it ends.
				root.tag = kind == "InclineStart" ? "Start" : kind == "InclineEnd" ? "End" : kind == "BaseJumpStart" ? "BaseStart" : "BaseEnd";
				BoxCollider trigger = root.AddComponent<BoxCollider>();
				// For the end pieces the centre is 1 m along the frame. InclineEnd is flat, so its
				// centre is at z 1; BaseJumpEnd is turned, so its centre is 1 m down.
				trigger.center = kind == "InclineStart" || kind == "BaseJumpStart" ? new Vector3(0f, 1f, 5f) : frame * new Vector3(0f, 0f, 1f);
				trigger.size = kind == "InclineStart" || kind == "BaseJumpStart" ? new Vector3(5f, 3f, 10f) : kind == "InclineEnd" ? new Vector3(5f, 3f, 2f) : new Vector3(8f, 2f, 6f);
				piece.IsInclineStart = kind == "InclineStart";
				if (kind == "BaseJumpStart")
					deadly.Add(Box(t, "Cliff", "Deadly", new Vector3(0f, -30f, 5f), Vector3.one, frame));
				if (kind == "BaseJumpEnd")
					length = 15f;
				break;
			case "River":
			case "River2":
			case "PlatformWaterfall":
			case "JungleWaterfall":
				Node(kind.StartsWith("River") ? "Water" : "Waterfall", t);
				break;
		}
		if (connections.Count < 2)
			connections.Add(frame * new Vector3(0f, 0f, length + connections[0].z));
		if (gully || kind.StartsWith("Incline"))
			track = Node("Rails", t);
		Transform[] points = new Transform[connections.Count];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = Node("Connection" + i, t).transform;
			points[i].localPosition = connections[i];
		}
		Node("Ground", t).AddComponent<MeshRenderer>();
		Engine.MakePrefab(root);
		piece.PieceType = type;
		piece.ConnectionTransforms = points;
		piece.BoxColliders = deadly.ToArray();
		piece.BridgeGameObject = bridge;
		piece.BridgeAnimation = bridge == null ? null : bridge.GetComponent<Animation>();
		// Only gap bridges in environment 3 count as toboggan bridges.
		piece.HasTobboganBridge = bridge != null && env == 3;
		piece.TrackGameObject = track;
		piece.IsTreeObstacle = kind == "Slide";
		piece.IsRockArchObstacle = kind == "ForcedSlide";
		piece.UnbrokenObject = unbroken;
		piece.BrokenObject = broken;
		piece.ExplodingObject = exploding;
		return root;
	}

	// The deadly boxes of the obstacle pieces (center, size, ...) across the run: up high to slide under, at waist height
	// to jump or slide, on one side or the middle to steer around.
	static Vector3[] Obstacles(string kind)
	{
		switch (kind)
		{
			case "Slide":
			case "ForcedSlide":
				// The box spans y 1 to 3, leaving 1 m to slide under.
				return new[] { new Vector3(0f, 2f, 5f), new Vector3(5f, 2f, 1f) };
			case "GullyJumpAndSlide":
				// The box spans y 0.6 to 1.2.
				return new[] { new Vector3(0f, 0.9f, 5f), new Vector3(5f, 0.6f, 1f) };
			case "BaseJumpDouble":
				// Two 2 m boxes at x ±2.6 each cover 1.6 to 3.6 out from the middle, leaving x
				// -1.6 to 1.6 clear.
				return new[] { new Vector3(-2.6f, 0f, 7.5f), new Vector3(2f, 4f, 1f), new Vector3(2.6f, 0f, 7.5f), new Vector3(2f, 4f, 1f) };
			case "RiverCrocLeft":
				return new[] { new Vector3(-1.25f, 0.5f, 5f), new Vector3(2.5f, 1.5f, 2f) };
			case "RiverCrocRight":
				return new[] { new Vector3(1.25f, 0.5f, 5f), new Vector3(2.5f, 1.5f, 2f) };
			case "PatagoniaPillar":
				return new[] { new Vector3(0f, 1.5f, 5f), new Vector3(1.2f, 3f, 6f) };
			default:
				return new[] { new Vector3(0f, kind == "BaseJumpDouble2" ? 0f : 1f, 5f), new Vector3(kind == "BaseJumpDouble2" ? 1.2f : 1.5f, 3f, 2f) };
		}
	}

	// The animals crossing a stampede piece, with their looping sound; the swamp's gators snap, and a jump over them counts.
	static void Herd(GameObject root, int env)
	{
		Stampede stampede = root.AddComponent<Stampede>();
		stampede.SourceStampede = root.AddComponent<AudioSource>();
		stampede.SndSfxStampede = Clip("Stampede", 5f);
		stampede.StartTransform = Node("HerdStart", root.transform).transform;
		// The herd crosses from x 6 to x -6 at the piece's middle (z 5). The animals start 4 m
		// apart, at x -6, -2 and 2.
		stampede.StartTransform.localPosition = new Vector3(6f, 0f, 5f);
		stampede.EndTransform = Node("HerdEnd", root.transform).transform;
		stampede.EndTransform.localPosition = new Vector3(-6f, 0f, 5f);
		stampede.AnimalTransforms = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			stampede.AnimalTransforms[i] = Node(env == 4 ? "Gator" + i : "Animal" + i, root.transform).transform;
			stampede.AnimalTransforms[i].localPosition = new Vector3(-6f + 4f * i, 0f, 5f);
		}
		if (env == 4)
		{
			SwampStampede swamp = root.AddComponent<SwampStampede>();
			swamp.GatorAnimations = System.Array.ConvertAll(stampede.AnimalTransforms, a => Clips(a.gameObject, "snap"));
			// The deadly herd box spans y -0.1 to 0.6; this one spans y 1.3 to 1.9, above it.
			Box(root.transform, "GatorJumped", "Gator", new Vector3(0f, 1.6f, 5f), new Vector3(5f, 0.6f, 1.5f), Quaternion.identity);
		}
	}

	// Scenery beside the track (trees, giant rocks, dunes), pooled.
	static GameObject Prop(int env, string kind)
	{
		GameObject root = Node(Environments[env] + " " + kind, null);
		root.AddComponent<CachedItem>();
		Node("Mesh", root.transform).AddComponent<MeshRenderer>();
		return Engine.MakePrefab(root);
	}

	// A power-up: it catches the runner (or the eagle) with its own body, since neither the eagle nor the coins have one.
	static GameObject PowerUpPrefab(string name, PowerUp.Type type)
	{
		GameObject root = Node(name, null, "Power");
		root.AddComponent<PowerUp>().PowerUpType = type;
		root.AddComponent<Rigidbody>().isKinematic = true;
		Box(root.transform, null, "Power", Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f), Quaternion.identity);
		Node("Mesh", root.transform).AddComponent<MeshRenderer>();
		return Engine.MakePrefab(root);
	}

	// A box collider: on parent itself (name null), else on a child of that name and tag at the parent's origin, turned
	// to the run's frame (flat, sloped or falling); center and size in that frame.
	static BoxCollider Box(Transform parent, string name, string tag, Vector3 center, Vector3 size, Quaternion frame)
	{
		GameObject holder = name == null ? parent.gameObject : Node(name, parent, tag);
		// Only a child gets the frame; a collider on parent itself keeps the parent's rotation.
		if (name != null)
			holder.transform.localRotation = frame;
		BoxCollider box = holder.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return box;
	}

	// An Animation with a one-second clip of each name (the first is its default clip).
	static Animation Clips(GameObject go, params string[] names)
	{
		Animation animation = go.AddComponent<Animation>();
		// The clips play only when asked.
		animation.playAutomatically = false;
		foreach (string name in names)
			animation.AddClip(new AnimationClip { name = name }, name);
		// names must hold at least one name; names[0] throws when there is none.
		animation.clip = animation[names[0]].clip;
		return animation;
	}

	static Texture Texture(string name)
	{
		Texture texture = new Texture2D(256, 256);
		texture.name = name;
		return texture;
	}

	// An object at its parent's origin.
	static GameObject Node(string name, Transform parent, string tag = "Untagged")
	{
		GameObject go = Make(name, tag);
		go.transform.parent = parent;
		// Unity keeps the world pose when the parent is set, so the local position and rotation
		// are reset after it.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	static SpriteText Text(Transform parent, string name, string text)
	{
		SpriteText label = Node(name, parent).AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}

	static UIButton Button(Transform parent, string name, MonoBehaviour script, string method)
	{
		// A plain UIButton; unlike the store's Button, there is no scroll-list kind here.
		UIButton button = Node(name, parent).AddComponent<UIButton>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}
}
