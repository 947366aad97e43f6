/*
 * Each row prices and describes one item, and buying or choosing it changes GameState. A button
 * calls BuyOrChoose. buyItem checks ownership, type and funds, charges coins or grubs, grants the
 * item by its type, saves, and fires ItemChanged, so every enabled row redraws its price and owned
 * state through UpdateDisplay. The static events also let store panels refresh their counters, and
 * LastGearSelected tells StorePanel where to scroll.
 */
using UnityEngine;
using System.Collections.Generic;

// A row of the gear store's list: its prices and texts, and what buying it grants.
public class StoreItem : MonoBehaviour
{
	public enum ItemType
	{
		PowerUp, Utility, Character, Gear, Flag, Coins, Grubs, FBCreditGearPurchase, FBCreditItemPurchase, LevelUp, SupplyDrop, Wallpaper
	}
	
	/// <summary>
	/// Order matters: SaveKeyStoreItemMap maps each gear after DefaultGear to the save key at the
	/// same offset from GearCoinCounter, so CoinCounter (1) pairs with GearCoinCounter. DefaultGear
	/// has no save key.
	/// </summary>
	public enum Gear
	{
		DefaultGear, CoinCounter, ConstructionHat, HikingBoots, Toboggan, Flare, GPS, MiningCart, Kayak, TreasureMap,
		MarathonNumber, RocketShoes, SquirrelSuit, Rib
	}
	
	public enum Utility
	{
		Hatchet, Hercules, SpiritOfAdventure
	}
	
	public delegate void ItemEventHandler();
	public static event ItemEventHandler CoinsUpdated;
	public static event ItemEventHandler GrubsUpdated;
	public static event ItemEventHandler ItemChanged;
	
	// Coins for the next level of a power-up, by its level (0..10); 999999: fully upgraded
	public static int[] MeterCosts = { 1000, 2500, 5000, 10000, 20000, 35000, 50000, 75000, 100000, 150000, 999999 };
	// String-table keys of a power-up's description, by its level
	public static Dictionary<GameState.SaveKey, string[]> PowerUpDescriptions = new Dictionary<GameState.SaveKey, string[]>();
	public static Gear LastGearSelected;
	public static string NameOfLastGearSelected;
	
	public ItemType Type;
	public GameState.SaveKey SaveKey;
	public int Cost;
	public int GrubCost;
	public float SupplyDropWeight = 1.0f;
	public string ItemName;
	public GameObject Icon;
	public SpriteText DescriptionText;
	public SpriteText PriceText;
	public SpriteText GrubPriceText;
	public GameObject LongBuyBar;
	
	static StoreItem()
	{
		// Only these four power-ups get descriptions; a PowerUp row with any other save key fails
		// at the PowerUpDescriptions lookup. Each gets one key per level, e.g. MegaCoinLevel at
		// level 3 gives "PowerUp.MegaCoinLevel.3".
		GameState.SaveKey[] powerUps = { GameState.SaveKey.MegaCoinLevel, GameState.SaveKey.CoinMagnetLevel, GameState.SaveKey.BoostLevel, GameState.SaveKey.CoinValueLevel };
		foreach(GameState.SaveKey powerUp in powerUps)
		{
			string[] keys = new string[MeterCosts.Length];
			for(int level = 0; level < keys.Length; level++)
			{
				keys[level] = "PowerUp." + powerUp + "." + level;
			}
			PowerUpDescriptions[powerUp] = keys;
		}
	}
	
	public static void FireEventCoinsUpdated()
	{
		if(CoinsUpdated != null)
		{
			CoinsUpdated();
		}
	}
	
	public static void FireEventGrubsUpdated()
	{
		if(GrubsUpdated != null)
		{
			GrubsUpdated();
		}
	}
	
	public static void FireEventItemChanged()
	{
		if(ItemChanged != null)
		{
			ItemChanged();
		}
	}
	
	// Owned: an unlocked character, flag, gear or wallpaper, or a fully upgraded power-up
	public bool isOwned
	{
		get
		{
			switch(Type)
			{
			case ItemType.PowerUp:
				// Level 10 (MeterCosts.Length - 1) is the top level, where the price would be the
				// 999999 sentinel.
				return GameState.Instance.GetInt(SaveKey) >= MeterCosts.Length - 1;
			case ItemType.Utility:
			// Consumables and packs can be bought again and again, so they are never owned.
			case ItemType.SupplyDrop:
			case ItemType.Coins:
			case ItemType.Grubs:
				return false;
			default:
				return GameState.Instance.GetBool(SaveKey);
			}
		}
	}
	
	void OnEnable()
	{
		ItemChanged += UpdateDisplay;
		UpdateDisplay();
	}
	
	void OnDisable()
	{
		ItemChanged -= UpdateDisplay;
	}
	
	private void UpdateDisplay()
	{
		bool owned = isOwned;
		if(Type == ItemType.PowerUp)
		{
			int level = GameState.Instance.GetInt(SaveKey);
			// A level past 10 would overrun MeterCosts; buyItem stops at 10 because the item then
			// counts as owned. At level 3 the cost is 10000, shown with group separators as
			// 10,000.
			Cost = MeterCosts[level];
			DescriptionText.Text = Localization.instance.Get(PowerUpDescriptions[SaveKey][level]);
		}
		if(PriceText != null)
		{
			PriceText.Text = Cost.ToString("n0");
			PriceText.gameObject.SetActiveRecursively(!owned);
		}
		if(GrubPriceText != null)
		{
			GrubPriceText.Text = GrubCost.ToString("n0");
			GrubPriceText.gameObject.SetActiveRecursively(!owned && GrubCost > 0);
		}
		if(LongBuyBar != null)
		{
			LongBuyBar.SetActiveRecursively(owned);
		}
	}
	
	// The row's buttons: buy the item, or choose (equip) it once owned
	public void buyItemWithCoins()
	{
		BuyOrChoose(true);
	}
	
	public void buyItemWithGrubs()
	{
		BuyOrChoose(false);
	}
	
	private void BuyOrChoose(bool useCoins)
	{
		if(isOwned)
		{
			Choose();
		}
		else
		{
			buyItem(useCoins);
		}
	}
	
	public bool buyItem(bool useCoins)
	{
		return buyItem(useCoins, useCoins ? Cost : GrubCost);
	}
	
	// Charges the price in coins or grubs and grants the item; false when it is owned, not for sale so, or too dear
	// (then the more-coins panel comes in). Items bought with real money are sold in the more-coins panel.
	public bool buyItem(bool useCoins, int price)
	{
		GameState gameState = GameState.Instance;
		bool boughtWithMoney = Type == ItemType.Coins || Type == ItemType.Grubs || Type == ItemType.FBCreditItemPurchase || Type == ItemType.FBCreditGearPurchase;
		// A grub purchase needs a grub price above zero.
		if(isOwned || (!useCoins && GrubCost <= 0))
		{
			return false;
		}
		// Real-money items never go through here: they always open the more-coins panel. So does a
		// balance below the price, e.g. 800 coins for a 1000-coin level.
		if(boughtWithMoney || (useCoins ? gameState.Coins : gameState.GrubCount) < price)
		{
			UIPanelManager.instance.BringIn("MoreCoinsPanel");
			return false;
		}
		
		if(useCoins)
		{
			gameState.Coins -= price;
			FireEventCoinsUpdated();
		}
		else
		{
			gameState.GrubCount -= price;
			FireEventGrubsUpdated();
		}
		
		switch(Type)
		{
		case ItemType.PowerUp:
			BuyLevel();
			break;
		case ItemType.Utility:
			gameState.SetInt(SaveKey, gameState.GetInt(SaveKey) + 1);
			// The short-circuit counts only Spirit of Adventure purchases, and the objective is
			// earned exactly on the fifth.
			if(SaveKey == GameState.SaveKey.SpiritOfAdventureCount && ++gameState.TotalSoAsBought == 5)
			{
				gameState.SetIsObjectiveEarned(GameState.SaveKey.Consumables1, true);
			}
			break;
		case ItemType.SupplyDrop:
			gameState.SetInt(GameState.SaveKey.SupplyDropsBought, gameState.GetInt(GameState.SaveKey.SupplyDropsBought) + 1);
			if(SupplyDropPopup.Instance)
			{
				// Brings the popup to the front; StorePanel.CloseSupplyDrop moves it away again.
				SupplyDropPopup.Instance.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
				SupplyDropPopup.Instance.SendMessage("startSpin");
			}
			break;
		default:
			gameState.SetBool(SaveKey, true);
			if(Type == ItemType.Gear)
			{
				BuyGear();
			}
			// Choose saves and fires ItemChanged itself, so this case returns before the shared
			// save and event below.
			Choose();
			return true;
		}
		gameState.WriteSaveDataToMemCard();
		FireEventItemChanged();
		return true;
	}
	
	private void BuyLevel()
	{
		GameState gameState = GameState.Instance;
		int maxLevel = MeterCosts.Length - 1;
		gameState.SetInt(SaveKey, gameState.GetInt(SaveKey) + 1);
		// Reaching level 10 earns Upgrade0; Upgrade1 needs all four power-ups at 10.
		if(gameState.GetInt(SaveKey) == maxLevel)
		{
			gameState.SetIsObjectiveEarned(GameState.SaveKey.Upgrade0, true);
			if(gameState.MegaCoinLevel == maxLevel && gameState.CoinMagnetLevel == maxLevel && gameState.BoostLevel == maxLevel && gameState.CoinValueLevel == maxLevel)
			{
				gameState.SetIsObjectiveEarned(GameState.SaveKey.Upgrade1, true);
			}
		}
	}
	
	private void BuyGear()
	{
		GameState gameState = GameState.Instance;
		int bought = ++gameState.TotalGearBought;
		// Equality checks make each note and objective fire once, as the total passes 3, 6 and 10.
		if(bought == 3 || bought == 6)
		{
			gameState.DisplayInGameNotification(GameState.GameNotification.GearNote);
		}
		if(bought == 6)
		{
			gameState.SetIsObjectiveEarned(GameState.SaveKey.GearBought1, true);
		}
		if(bought == 10)
		{
			gameState.SetIsObjectiveEarned(GameState.SaveKey.GearBought2, true);
		}
	}
	
	// Makes an owned character, flag or gear the one in use; gear goes to the first slot if it is free, else to the second
	private void Choose()
	{
		GameState gameState = GameState.Instance;
		switch(Type)
		{
		case ItemType.Character:
			gameState.CurrentCharacter = GameState.GetCharacterIndex(SaveKey);
			break;
		case ItemType.Flag:
			gameState.CurrentFlag = SaveKey;
			break;
		case ItemType.Gear:
		case ItemType.FBCreditGearPurchase:
			LastGearSelected = SaveKeyStoreItemMap.GetGearBySaveKey(SaveKey);
			NameOfLastGearSelected = ItemName;
			if(!gameState.IsGearEquipped(LastGearSelected))
			{
				// With both slots filled, the second is replaced: slots Kayak and GPS become Kayak
				// and Flare when Flare is chosen. A gear already worn changes nothing.
				gameState.SetGearAtIndex(gameState.GetGearAtIndex(0) == Gear.DefaultGear ? 0 : 1, LastGearSelected);
			}
			break;
		}
		gameState.WriteSaveDataToMemCard();
		FireEventItemChanged();
	}
}
