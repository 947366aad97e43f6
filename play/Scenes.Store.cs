using System.Collections.Generic;
using UnityEngine;

// The phone build's stores: the gear store (a StoreItem row for everything sold for coins or grubs), more coins (the
// billing rows), and the store's popups. Rows, buttons and texts are named after the item (e.g. HikingBoots,
// HikingBoots.Coins, HikingBoots.Grubs, HikingBoots.Price), so `tap HikingBoots.Coins` buys the boots with coins.
public static partial class Scenes
{
	static partial void Store(Transform panels, GameObject music)
	{
		StoreScene.Build(panels);
	}

	static class StoreScene
	{
		public static void Build(Transform panels)
		{
			StorePanel store = GearStore(panels.Find("StorePanel"));
			MoreCoinsPanel more = MoreCoinsStore(panels.Find("MoreCoinsPanel"));
			FlashSale(store, more);
			DailyRewards();
			SupplyDrop(store);
			// Active in the scene at its load, dismissed after its first frame: MoreCoinsPanel initializes in that first
			// OnEnable/OnDisable
			PanelsStarted.Add(new GameObject("StorePanelsStarted"), panels.GetComponent<UIPanelManager>(), true, new[] { panels.Find("MoreCoinsPanel").gameObject });
		}

		// Character names, then each gear's coin price (in StoreItem.Gear order, from CoinCounter); grub prices are a thousandth.
		static readonly string[] CharacterNames = { "Zennoro", "Amelia", "Bruno", "Kiki", "Dakota", "Yuki", "Marco", "Sasha", "Tenzing", "Yeti" };
		/// <summary>
		/// Twelve prices for gear values 1 to 12; value 0 is skipped by the i + 1 below. The grub
		/// price is integer division: 7500 -&gt; 7, 12500 -&gt; 12. Save keys GearCoinCounter + i
		/// must be consecutive.
		/// </summary>
		static readonly int[] GearCoins = { 5000, 7500, 10000, 15000, 12500, 10000, 20000, 20000, 15000, 12500, 30000, 40000 };
		// Upgrades and consumables: name, save key, coins, grubs
		static readonly object[] StoreExtras =
		{
			"Mega Coin", GameState.SaveKey.MegaCoinLevel, 0, 0, "Coin Magnet", GameState.SaveKey.CoinMagnetLevel, 0, 0,
			"Boost", GameState.SaveKey.BoostLevel, 0, 0, "Coin Value", GameState.SaveKey.CoinValueLevel, 0, 0,
			"Hatchet", GameState.SaveKey.HatchetCount, 1000, 1, "Hercules", GameState.SaveKey.HerculesCount, 2500, 2,
			"Spirit of Adventure", GameState.SaveKey.SpiritOfAdventureCount, 2000, 2, "Rescue Chopper", GameState.SaveKey.ResurrectCount, 1500, 1,
			"Super Chopper", GameState.SaveKey.SuperChopperCount, 5000, 4, "Head Start", GameState.SaveKey.HeadStartCount, 2000, 2,
			"Super Head Start", GameState.SaveKey.SuperHeadStartCount, 5000, 4, "Supply Drop", GameState.SaveKey.SupplyDropsBought, 7500, 5
		};

		internal static StorePanel GearStore(Transform panel)
		{
			StorePanel store = panel.gameObject.AddComponent<StorePanel>();
			store.CoinText = Label(panel, "Coins", "");
			store.GrubText = Label(panel, "Grubs", "");
			store.ScrollList = Part(panel, "StoreList").AddComponent<UIScrollList>();
			List<GameObject> rows = new List<GameObject>();
			for (int i = 0; i < CharacterNames.Length; i++)
				rows.Add(StoreRow(store.ScrollList, CharacterNames[i], StoreItem.ItemType.Character, GameState.SaveKey.Character0 + i, i * 10000, i * 10));
			// This walks the save keys from FlagDefault to FlagUSA inclusive, so every key between
			// them is taken as a flag. Names drop the first four letters ("Flag"): FlagUSA ->
			// "USA". The default flag is free.
			for (GameState.SaveKey flag = GameState.SaveKey.FlagDefault; flag <= GameState.SaveKey.FlagUSA; flag++)
				rows.Add(StoreRow(store.ScrollList, flag == GameState.SaveKey.FlagDefault ? "Survival Run" : Spaced(flag.ToString().Substring(4)), StoreItem.ItemType.Flag, flag, flag == GameState.SaveKey.FlagDefault ? 0 : 5000, 5));
			for (int i = 0; i < GearCoins.Length; i++)
				rows.Add(StoreRow(store.ScrollList, Spaced(((StoreItem.Gear)(i + 1)).ToString()), StoreItem.ItemType.Gear, GameState.SaveKey.GearCoinCounter + i, GearCoins[i], GearCoins[i] / 1000));
			// StoreExtras is read four entries at a time. The casts need each entry's exact type;
			// an int must stay an int, not a long or a float. Keys from MegaCoinLevel to
			// CoinValueLevel are power-ups, so that range must stay contiguous in SaveKey. At 0
			// grubs they get no grub button.
			for (int i = 0; i < StoreExtras.Length; i += 4)
			{
				GameState.SaveKey key = (GameState.SaveKey)StoreExtras[i + 1];
				StoreItem.ItemType type = key >= GameState.SaveKey.MegaCoinLevel && key <= GameState.SaveKey.CoinValueLevel ? StoreItem.ItemType.PowerUp : key == GameState.SaveKey.SupplyDropsBought ? StoreItem.ItemType.SupplyDrop : StoreItem.ItemType.Utility;
				rows.Add(StoreRow(store.ScrollList, (string)StoreExtras[i], type, key, (int)StoreExtras[i + 2], (int)StoreExtras[i + 3]));
			}
			// The list order is the order the rows were added: characters, flags, gear, extras.
			store.ScrollList.sceneItems = rows.ToArray();
			SpriteText badge = Label(Button(panel, "MoreCoins", store, "OnMoreCoinsPressed").transform, "MoreCoins.Badge", "");
			MoreCoinsCounter counter = badge.gameObject.AddComponent<MoreCoinsCounter>();
			counter.countText = badge;
			counter.updateOnFirstRun = true;
			StorePanelGamepadController gamepad = panel.gameObject.AddComponent<StorePanelGamepadController>();
			gamepad.storeScrollList = store.ScrollList;
			// This finds the button made by the MoreCoins Button call above, so it must come after
			// that call.
			gamepad.moreCoinsGameObject = panel.Find("MoreCoins").gameObject;
			gamepad.homeGameObject = Button(panel, "Back", store, "OnBackPressed").gameObject;
			return store;
		}

		// A gear store row: the item's name (its description), its coin and grub price buttons (no grub button where it has no
		// grub price: its text stays hidden), and the bar shown once owned.
		public static GameObject StoreRow(UIScrollList list, string itemName, StoreItem.ItemType type, GameState.SaveKey key, int coins, int grubs)
		{
			// Only spaces are dropped: "Spirit of Adventure" -> "SpiritofAdventure", the name a
			// tap uses. Two items with one name would give two rows of that name.
			string id = itemName.Replace(" ", "");
			GameObject row = Part(list.transform, id);
			// This must be added before any Button on the row, since Button picks the scroll-list
			// kind by this component on the parent.
			row.AddComponent<UIListItemContainer>();
			StoreItem item = row.AddComponent<StoreItem>();
			item.Type = type;
			item.SaveKey = key;
			item.ItemName = itemName;
			item.Cost = coins;
			item.GrubCost = grubs;
			// Float division with a floor of 1: 7500 coins weigh 7.5, and a free item weighs 1.
			item.SupplyDropWeight = Mathf.Max(1f, coins / 1000f);
			item.Icon = Shown(row.transform, id + ".Icon");
			item.DescriptionText = Label(row.transform, id, itemName);
			item.PriceText = Label(Button(row.transform, id + ".Coins", item, "buyItemWithCoins").transform, id + ".Price", "");
			item.GrubPriceText = Label(grubs > 0 ? Button(row.transform, id + ".Grubs", item, "buyItemWithGrubs").transform : Part(row.transform, id + ".NoGrubs").transform, id + ".GrubPrice", "");
			item.LongBuyBar = Label(row.transform, id + ".Owned", "OWNED").gameObject;
			return row;
		}

		// The more coins rows: type, description, price (the store's price text, baked into the scene)
		static readonly object[] CoinRows =
		{
			MoreCoinsItem.PurchaseType.LikeSurvivalRun, "Like Survival Run on Facebook: 500 coins", "FREE",
			MoreCoinsItem.PurchaseType.LikeF84Games, "Like F84 Games on Facebook: 500 coins", "FREE",
			MoreCoinsItem.PurchaseType.VungleVideoGrubs, "Watch a video: 1 grub", "FREE",
			MoreCoinsItem.PurchaseType.CoinPack0, "10,000 coins", "$0.99", MoreCoinsItem.PurchaseType.CoinPack1, "75,000 coins", "$4.99",
			MoreCoinsItem.PurchaseType.CoinPack2, "200,000 coins", "$9.99", MoreCoinsItem.PurchaseType.CoinPack3, "500,000 coins", "$19.99",
			MoreCoinsItem.PurchaseType.CoinPack4, "1,500,000 coins", "$49.99", MoreCoinsItem.PurchaseType.CoinPack5, "4,000,000 coins", "$99.99",
			MoreCoinsItem.PurchaseType.GrubPack0, "2 grubs", "$0.99", MoreCoinsItem.PurchaseType.GrubPack1, "12 grubs", "$4.99",
			MoreCoinsItem.PurchaseType.GrubPack2, "30 grubs", "$9.99", MoreCoinsItem.PurchaseType.GrubPack3, "70 grubs", "$19.99",
			MoreCoinsItem.PurchaseType.GrubPack4, "200 grubs", "$49.99", MoreCoinsItem.PurchaseType.GrubPack5, "500 grubs", "$99.99",
			MoreCoinsItem.PurchaseType.Cloner0, "Coin Cloner: double coins from every run", "$2.99",
			MoreCoinsItem.PurchaseType.Cloner1, "Grub Cloner: double grubs from every pickup", "$2.99",
			MoreCoinsItem.PurchaseType.Rib, "Rib: race the rapids", "$1.99",
			MoreCoinsItem.PurchaseType.FortumoCoins, "Coins on your phone bill", "BUY", MoreCoinsItem.PurchaseType.FortumoGrubs, "Grubs on your phone bill", "BUY"
		};

		internal static MoreCoinsPanel MoreCoinsStore(Transform panel)
		{
			MoreCoinsPanel more = panel.gameObject.AddComponent<MoreCoinsPanel>();
			more.CoinText = Label(panel, "Coins", "");
			more.GrubText = Label(panel, "Grubs", "");
			more.PurchaseProcessingGameObject = Part(panel, "PurchaseProcessing");
			more.BackButtonGameObject = Button(panel, "Back", more, "OnBackPressed").gameObject;
			more.StoreButtonGameObject = Button(panel, "Store", more, "OnStorePressed").gameObject;
			more.ScrollList = Part(panel, "MoreCoinsList").AddComponent<UIScrollList>();
			more.FreeCoinsTitleObject = Label(more.ScrollList.transform, "FreeCoinsTitle", "FREE COINS").gameObject;
			more.FreeCoinsTitleObject.AddComponent<UIListItemContainer>();
			List<GameObject> rows = new List<GameObject> { more.FreeCoinsTitleObject };
			List<GameObject> buttons = new List<GameObject>();
			for (int i = 0; i < CoinRows.Length; i += 3)
			{
				MoreCoinsItem.PurchaseType type = (MoreCoinsItem.PurchaseType)CoinRows[i];
				string id = type.ToString();
				GameObject row = Part(more.ScrollList.transform, id);
				row.AddComponent<UIListItemContainer>();
				UIButton buy = Button(row.transform, id + ".Buy", null, "");
				MoreCoinsItem item = row.AddComponent<MoreCoinsItem>();
				item.Type = type;
				// The currency is grubs for every id containing "Grub" (the grub packs,
				// FortumoGrubs, VungleVideoGrubs) and for Cloner1, whose id lacks it. All other
				// rows count as coins.
				item.currencyType = id.Contains("Grub") || type == MoreCoinsItem.PurchaseType.Cloner1 ? MoreCoinsItem.CurrencyType.Grubs : MoreCoinsItem.CurrencyType.Coins;
				item.Icon = Shown(row.transform, id + ".Icon");
				item.DescriptionText = Label(row.transform, id, (string)CoinRows[i + 1]);
				item.priceDisplay = Label(buy.transform, id + ".Price", (string)CoinRows[i + 2]);
				item.buyButton = buy.gameObject;
				BillingIds(item, id);
				rows.Add(row);
				buttons.Add(buy.gameObject);
				// Only these three rows get an OWNED bar; the others leave boughtDisplay unset.
				if (type == MoreCoinsItem.PurchaseType.Cloner0 || type == MoreCoinsItem.PurchaseType.Cloner1 || type == MoreCoinsItem.PurchaseType.Rib)
					item.boughtDisplay = Label(row.transform, id + ".Owned", "OWNED").gameObject;
				if (type == MoreCoinsItem.PurchaseType.CoinPack0)
					more.CoinsScrollToItem = row.GetComponent<UIListItemContainer>();
				if (type == MoreCoinsItem.PurchaseType.Cloner0)
					more.coinCounterfeiter = item;
				if (type == MoreCoinsItem.PurchaseType.Cloner1)
					more.premiumCounterfeiter = item;
				if (type == MoreCoinsItem.PurchaseType.Rib)
					more.ribItem = item;
			}
			// ItemGameObjects holds only the buy buttons. Button i belongs to row i + 1, because
			// row 0 is the FREE COINS title.
			more.ScrollList.sceneItems = rows.ToArray();
			more.ItemGameObjects = buttons.ToArray();
			MoreCoinsPanelGamepadController gamepad = panel.gameObject.AddComponent<MoreCoinsPanelGamepadController>();
			gamepad.storeScrollList = more.ScrollList;
			gamepad.moreCoinsPanel = more;
			// The video row's reward notice, hidden until a watched video grants its grub
			VungleManager vungle = GameObject.Find("VungleManager").GetComponent<VungleManager>();
			vungle.GrubRewardNotification = Part(vungle.transform, "GrubRewardNotification");
			Label(vungle.GrubRewardNotification.transform, "GrubRewardText", "").gameObject.AddComponent<SpriteTextLocalization>().key = "MoreCoinsPanel.GrubReward";
			Button(vungle.GrubRewardNotification.transform, "GrubRewardOkay", vungle, "DismissGrubRewardNotification");
			// It is hidden by being placed far out of view, not by deactivation, so it stays
			// active.
			vungle.GrubRewardNotification.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
			return more;
		}

		// The flash sale: its manager, its header and row (kept out of the store's and more coins' lists until a sale puts
		// them in), and its popup, hidden until a sale is shown.
		static void FlashSale(StorePanel store, MoreCoinsPanel more)
		{
			FlashSaleManager manager = new GameObject("FlashSaleManager").AddComponent<FlashSaleManager>();
			manager.StoreScrollList = store.ScrollList;
			manager.IAPScrollList = more.ScrollList;
			Transform t = manager.transform;
			GameObject header = Part(t, "FlashSaleHeader");
			GameObject row = Part(t, "FlashSale");
			FlashSale sale = row.AddComponent<FlashSale>();
			manager.currentSale = sale;
			sale.flashSaleManager = manager;
			sale.moreCoinsPanel = more;
			sale.storeItemHeader = header.AddComponent<UIListItemContainer>();
			sale.storeItemHeaderText = Label(header.transform, "FlashSale.Ends", "FLASH SALE!");
			sale.storeItemObject = row.AddComponent<UIListItemContainer>();
			UIButton buy = Button(row.transform, "FlashSale.Buy", null, "");
			sale.storeItemBar = buy.gameObject;
			sale.storeItemNewPrice = Label(buy.transform, "FlashSale.Price", "");
			sale.storeItemIapPrice = Label(buy.transform, "FlashSale.PackPrice", "");
			sale.storeItemIconPos = Part(row.transform, "FlashSale.Icon");
			sale.storeItemPremiumBarL = Part(row.transform, "FlashSale.GrubBarL");
			sale.storeItemPremiumBarR = Part(row.transform, "FlashSale.GrubBarR");
			sale.storeItemCurrencyBarL = Part(row.transform, "FlashSale.CoinBarL");
			sale.storeItemCurrencyBarR = Part(row.transform, "FlashSale.CoinBarR");
			sale.storeItemSoldOut = Label(row.transform, "FlashSale.SoldOut", "SOLD OUT").gameObject;
			sale.DefaultDescription = Label(row.transform, "FlashSale.Item", "");
			sale.IAPDescription = Label(row.transform, "FlashSale.Pack", "");
			sale.storeItemOldPrice = Label(row.transform, "FlashSale.OldPrice", "");
			sale.storeItemSaveAmount = Label(row.transform, "FlashSale.Save", "");
			sale.crossoutSprite = Part(row.transform, "FlashSale.Crossout").AddComponent<Sprite>();
			sale.storeItemCounter = Part(row.transform, "FlashSale.Counter");
			Label(sale.storeItemCounter.transform, "FlashSale.Owned", "");
			// Both are deactivated only after every field is wired. They hang under the manager,
			// outside both scroll lists.
			header.SetActive(false);
			row.SetActive(false);
			FlashSalePopup popup = new GameObject("FlashSalePopup").AddComponent<FlashSalePopup>();
			popup.header = Label(popup.transform, "FlashSalePopup.Header", "FLASH SALE!");
			popup.bodyText = Label(popup.transform, "FlashSalePopup.Text", "");
			popup.iconBG = Part(popup.transform, "FlashSalePopup.Icon");
			Button(popup.transform, "FlashSale.Yes", manager, "onYesPressed");
			Button(popup.transform, "FlashSale.No", manager, "hideFlashSalePopup");
			// It is placed out of view and also deactivated.
			popup.transform.position = new Vector3(1000f, 0f, -10f);
			popup.gameObject.SetActive(false);
			manager.flashSalePopup = popup;
		}

		// The daily rewards popup, hidden off to the side: each day's rewards (coins or grubs) are its children, named as
		// the save keeps them; collecting dismisses it.
		static void DailyRewards()
		{
			DailyRewardsPopup popup = new GameObject("DailyRewardsPopup").AddComponent<DailyRewardsPopup>();
			Transform t = popup.transform;
			popup.todaysRewardIconPosRef = Part(t, "TodaysRewardIcon");
			popup.tomorrowsRewardIconPosRef = Part(t, "TomorrowsRewardIcon");
			popup.todaysRewardText = Label(t, "TodaysReward", "");
			popup.tomorrowsRewardText = Label(t, "TomorrowsReward", "");
			RewardDays(popup, Shown(t, "CoinsIcon"), Shown(t, "GrubsIcon"));
			Button(t, "DailyReward.Collect", popup, "hidePopup");
			// Unlike the flash sale popup, this one stays active and is only placed out of view.
			t.localPosition = new Vector3(1000f, 0f, -10f);
		}

		// The supply drop bought in the store, hidden until then: a coins and grubs slot and a slot of the store's items,
		// each with its reward text, and a button to stop them. It hangs under the store panel, whose CloseSupplyDrop
		// its slots reach by SendMessageUpwards.
		static void SupplyDrop(StorePanel store)
		{
			GameObject popup = Part(store.transform, "SupplyDropPopup");
			SupplyDropPopup script = popup.AddComponent<SupplyDropPopup>();
			Shown(popup.transform, "SupplyDropCrate");
			// Two slots, whose reward texts are numbered from 1: SupplyDrop.Reward1 and
			// SupplyDrop.Reward2.
			for (int i = 0; i < 2; i++)
			{
				SupplyDropSlot slot = SpinningSlot(popup, i, SupplyDropSlot.SlotType.StoreItems, new[] { 500, 2000, 1, 3 });
				slot.RewardText = Label(popup.transform, "SupplyDrop.Reward" + (i + 1), "");
				slot.StoreScrollList = store.ScrollList;
			}
			Button(popup.transform, "SupplyDrop.Stop", script, "OnCancelSupplyDropPopupPressed");
			popup.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		}

		// The NOOK and Fortumo builds' billing ids: the packs and cloners are sold through NOOK, the carrier-billing rows and
		// the cloners through Fortumo (the code's own placeholder ids; the real ones live in the shipped scene).
		static void BillingIds(MoreCoinsItem item, string id)
		{
			// The cloners use the suffixes C0 and C1; pack rows use their id in capitals, so
			// CoinPack2 -> COINPACK2. Rows that are neither (the likes, the video, Rib) get no ids
			// here.
			string cloner = item.Type == MoreCoinsItem.PurchaseType.Cloner0 ? "C0" : item.Type == MoreCoinsItem.PurchaseType.Cloner1 ? "C1" : null;
			if (id.Contains("Pack") || cloner != null)
			{
				item.NookServiceID = "YOUR_NOOK_SERVICE_ID_" + (cloner ?? id.ToUpperInvariant());
				item.NookInAppSecret = "YOUR_NOOK_IN_APP_SECRET_" + (cloner ?? id.ToUpperInvariant());
			}
			if (cloner != null)
			{
				item.FortumoServiceID = "YOUR_FORTUMO_SERVICE_ID_" + cloner;
				item.FortumoInAppSecret = "YOUR_FORTUMO_IN_APP_SECRET_" + cloner;
			}
			// The two carrier-billing rows come last and replace any carrier ids set above.
			if (item.Type == MoreCoinsItem.PurchaseType.FortumoCoins || item.Type == MoreCoinsItem.PurchaseType.FortumoGrubs)
			{
				item.FortumoCarrierBillingOnly = true;
				string pack = item.Type == MoreCoinsItem.PurchaseType.FortumoCoins ? "COIN_PACK" : "GRUB_PACK";
				item.FortumoServiceID = "YOUR_" + pack + "_SERVICE_ID";
				item.FortumoInAppSecret = "YOUR_" + pack + "_IN_APP_SECRET";
			}
		}

		static GameObject Part(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			return go;
		}

		static SpriteText Label(Transform parent, string name, string text)
		{
			SpriteText label = Part(parent, name).AddComponent<SpriteText>();
			label.text = text;
			return label;
		}

		// A button as EZ GUI's scene holds it: a press calls method on script (none: its input delegates act); a scroll
		// list row's buttons are UIButtonForScrollList
		static UIButton Button(Transform parent, string name, MonoBehaviour script, string method)
		{
			GameObject go = Part(parent, name);
			// This uses the implicit bool of a Unity object: it is true when the parent has a
			// UIListItemContainer.
			UIButton button = parent.GetComponent<UIListItemContainer>() ? go.AddComponent<UIButtonForScrollList>() : go.AddComponent<UIActionBtn>();
			button.scriptWithMethodToInvoke = script;
			button.methodToInvoke = method;
			return button;
		}

		// "NewZealand" -> "New Zealand" (a capital after a small letter starts a word)
		static string Spaced(string name)
		{
			System.Text.StringBuilder spaced = new System.Text.StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				// A capital after a capital does not split, so "USA" stays whole. Digits never
				// start or end a word here.
				if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
					spaced.Append(' ');
				spaced.Append(name[i]);
			}
			return spaced.ToString();
		}
	}
}
