using UnityEngine;

// The game's scenes as their scene files held them, built in code; Engine.LoadScene runs a builder, then wires the
// defaults and placeholders and sends Awake. Each part of the phone build's scene is built in a file of its own
// (Scenes.Menus.cs, Scenes.Store.cs, Scenes.World.cs); the Facebook canvas build's scenes are in Scenes.Facebook.cs.
public static partial class Scenes
{
	static partial void Store(Transform panels, GameObject music);
	static partial void Menus(Transform panels, GameObject music);
	static partial void World(Transform panels, GameObject music);

	// The phone build's panels, under the names the code brings them in by. A panel's index is its place here
	// (UIPanel.Type: 1 = Game, 7 = Pause); the first is shown at the start.
	static readonly string[] GamePanels =
	{
		"MainMenuPanel", "GameplayPanel", "LevelSelectPanel", "GameOverPanel", "ObjectivesPanel", "OptionsPanel", "StatsPanel",
		"PausePanel", "StorePanel", "MoreCoinsPanel", "ObjectivesEarnedPanel", "RibMinigamePanel", "SkillzGameOverPanel"
	};

	// The phone build's scene.
	public static void Game()
	{
		Engine.NameLayer(13, "Mask");
		GameObject music = Shared("GUICamera");
		Make("MaskCamera").AddComponent<Camera>().depth = 2f;
		Make("MogaControllerManager").AddComponent<Moga_ControllerManager>();
		Make("InputManager").AddComponent<InputManager>();
		Make("VungleManager").AddComponent<VungleManager>();
		Make("F84SkillzManager").AddComponent<F84SkillzManager>();
		Transform panels = Panels("PanelManager", GamePanels, true).transform;
		Store(panels, music);
		Menus(panels, music);
		World(panels, music);
	}

	// Sets (or clears) a build's GameState flag; call before the scene loads. False when there is no such build.
	public static bool SetBuild(string build, bool on)
	{
		switch (build)
		{
			case "nook":
				GameState.NOOK = on;
				return true;
			case "amazon":
				GameState.AMAZON = on;
				return true;
			case "fortumo":
				GameState.ANDROID_FORTUMO_BILLING = on;
				return true;
			case "ouya":
				GameState.OUYA = on;
				return true;
			case "facebook":
				GameState.FACEBOOK = on;
				return true;
		}
		return false;
	}

	// What both builds hold: the main camera, the GUI camera (named uiCamera), the UI manager, the sound player, and the
	// music: the "AudioListener"-tagged object (menu music and jingle sources, MusicManager playing the run's "Set1"
	// tracks through the "Music Player" sources, the menu loop). Returns the music object.
	static GameObject Shared(string uiCamera)
	{
		Make("Main Camera", "MainCamera").AddComponent<Camera>();
		GameObject gui = Make(uiCamera);
		gui.layer = 8;
		Camera camera = gui.AddComponent<Camera>();
		camera.orthographic = true;
		camera.depth = 1f;
		Make("UIManager").AddComponent<UIManager>();
		Make("AudioMgr").AddComponent<AudioMgr>();
		GameObject player = Make("Music Player");
		player.AddComponent<AudioSource>();
		player.AddComponent<AudioSource>();
		GameObject music = Make("AudioListener", "AudioListener");
		music.AddComponent<AudioListener>();
		AudioSource menu = music.AddComponent<AudioSource>();
		menu.clip = Clip("MenuMusic", 60f);
		menu.loop = true;
		music.AddComponent<AudioSource>();
		MusicManager manager = music.AddComponent<MusicManager>();
		manager.TagSets = new[] { "Set1" };
		manager.Clips = new[] { new ManagedAudioClip(Clip("RunMusic1", 90f), "Set1", 2), new ManagedAudioClip(Clip("RunMusic2", 90f), "Set1", 1) };
		music.AddComponent<AudioMenuMusicLoop>();
		Localizer();
		return music;
	}

	// The art drawn in another language (blank placeholders): the French title font (its definition and material) for the
	// labels drawn with the title font, and the French logo. Made before the title screen, so that it is awake when they are.
	static void Localizer()
	{
		ObjectLocalizer localizer = Make("ObjectLocalizer").AddComponent<ObjectLocalizer>();
		TextAsset french = new TextAsset { name = "TitleFontFrench" };
		localizer.fontPairs = new[] { new ObjectLocalizer.FontPair { language = "French", key = Art("TitleFont"), fontValue = french, materialValue = Art("TitleFontFrench") } };
		localizer.materialPairs = new[] { new ObjectLocalizer.MaterialPair { language = "French", key = "Logo", value = Art("LogoFrench") } };
	}

	// The title screen's logo (art with words on it, which a MaterialLocalizer swaps) and the labels drawn with the title font
	// (which a FontLocalizer swaps for the language's font).
	static void Localized(GameObject logo, params SpriteText[] labels)
	{
		logo.AddComponent<MeshRenderer>().sharedMaterial = Art("Logo");
		logo.AddComponent<MaterialLocalizer>().key = "Logo";
		Material font = GameObject.Find("ObjectLocalizer").GetComponent<ObjectLocalizer>().fontPairs[0].key;
		foreach (SpriteText label in labels)
		{
			label.gameObject.AddComponent<MeshRenderer>().sharedMaterial = font;
			label.gameObject.AddComponent<FontLocalizer>().key = font;
		}
	}

	static Material Art(string name)
	{
		Material material = new Material(Shader.Find("Unlit/Transparent"));
		material.name = name;
		return material;
	}

	// A menu panel's MusicSources: the music object's two sources, then room for the Music Player's.
	static AudioSource[] MenuSources(GameObject music)
	{
		AudioSource[] own = music.GetComponents<AudioSource>();
		AudioSource[] sources = new AudioSource[own.Length + GameObject.Find("Music Player").GetComponents<AudioSource>().Length];
		own.CopyTo(sources, 0);
		return sources;
	}

	static AudioClip Clip(string name, float seconds)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = seconds;
		return clip;
	}

	static T Script<T>(Transform manager, string panel) where T : Component
	{
		return manager.Find(panel).gameObject.AddComponent<T>();
	}

	// A UIPanelManager with a child panel of each name (a UIPanel; the part that builds the panel adds its game script).
	// Each asks to be deactivated when dismissed (its scripts show and hide by OnEnable and OnDisable) but the run's HUD,
	// whose controller handlers work the pause panel brought in over it, and the Facebook inbox, whose supply drop popup
	// the Facebook store brings in too.
	static UIPanelManager Panels(string name, string[] panels, bool showFirst)
	{
		GameObject manager = Make(name);
		for (int i = 0; i < panels.Length; i++)
		{
			GameObject panel = Make(panels[i]);
			panel.transform.parent = manager.transform;
			panel.AddComponent<UIPanel>().index = i;
			panel.GetComponent<UIPanel>().deactivateAllOnDismiss = panels[i] != "GameplayPanel" && panels[i] != "FacebookInboxPanel";
			panel.SetActive(showFirst && i == 0);
		}
		return manager.AddComponent<UIPanelManager>();
	}

	// The daily rewards popup's wait (16 to 32 hours) and its seven days (both builds'): each a coins and a grubs reward,
	// children of the popup named as the save and the game server keep them, shown with those icons.
	static void RewardDays(DailyRewardsPopup popup, GameObject coinIcon, GameObject grubIcon)
	{
		popup.minWaitHours = 16;
		popup.maxWaitHours = 32;
		GameObject[][] days = new GameObject[7][];
		for (int day = 0; day < 7; day++)
		{
			days[day] = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				CurrencyReward reward = Make("Day" + (day + 1) + (i == 0 ? "Coins" : "Grubs")).AddComponent<CurrencyReward>();
				reward.transform.parent = popup.transform;
				reward.currency = i == 0 ? MoreCoinsItem.CurrencyType.Coins : MoreCoinsItem.CurrencyType.Grubs;
				reward.amount = i == 0 ? 250 * (day + 1) : day + 1;
				reward.icon = i == 0 ? coinIcon : grubIcon;
				days[day][i] = reward.gameObject;
			}
		}
		popup.dayOneRewards = days[0];
		popup.dayTwoRewards = days[1];
		popup.dayThreeRewards = days[2];
		popup.dayFourRewards = days[3];
		popup.dayFiveRewards = days[4];
		popup.daySixRewards = days[5];
		popup.daySevenRewards = days[6];
	}

	// Supply drop slot i (0 or 1) on its popup, with its place, spinning as both builds' slots do: the first shows coins and
	// grubs (the four amounts), the second the store's items (of that type).
	static SupplyDropSlot SpinningSlot(GameObject popup, int i, SupplyDropSlot.SlotType items, int[] amounts)
	{
		SupplyDropSlot slot = popup.AddComponent<SupplyDropSlot>();
		slot.Type = i == 0 ? SupplyDropSlot.SlotType.Currency : items;
		slot.spinSpeed = 0.5f;
		slot.spinDecrement = 0.1f;
		slot.timeAfterTapUntilStop = 0.5f;
		slot.waitTimeBeforeSlowdown = 0.5f;
		slot.SlotItemPosition = Make("Slot" + (i + 1)).transform;
		slot.SlotItemPosition.parent = popup.transform;
		for (int j = 0; i == 0 && j < 4; j++)
		{
			SupplyDropSlotItem item = Shown(slot.SlotItemPosition, (j < 2 ? "Coins" : "Grubs") + j).AddComponent<SupplyDropSlotItem>();
			item.genericType = SupplyDropSlotItem.ItemType.Currency;
			item.currencyType = j < 2 ? SupplyDropSlotItem.CurrencyType.Coins : SupplyDropSlotItem.CurrencyType.Grubs;
			item.currencyAmount = amounts[j];
			item.Icon = item.gameObject;
			slot.slotItemList.Add(item.gameObject);
		}
		return slot;
	}

	// A sprite drawn by a renderer (what the code shows, hides or scales by its renderer; the store's item icons, which the
	// flash sale and the supply drop clone).
	static GameObject Shown(Transform parent, string name)
	{
		GameObject go = Make(name);
		go.transform.parent = parent;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Sprite>();
		return go;
	}

	static GameObject Make(string name, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		return go;
	}
}
