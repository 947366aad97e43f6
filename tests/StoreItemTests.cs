/*
 * Buys through one store row directly. Store builds a minimal scene with a panel manager, a store
 * panel and a row given its type, save key, coin cost and grub cost. Each test then sends a buy
 * message or calls buyItem and checks GameState.
 */
using UnityEngine;
using Xunit;

public class StoreItemTests : EngineTest
{
	StoreItem row;



	// The store panel with one row, under a panel manager.
	void Store(StoreItem.ItemType type, GameState.SaveKey saveKey, int cost, int grubCost)
	{
		Engine.LoadScene(() =>
		{
			GameObject manager = new GameObject("UIPanelManager");
			manager.AddComponent<UIPanelManager>();
			GameObject store = new GameObject("StorePanel");
			store.AddComponent<UIPanel>();
			store.transform.parent = manager.transform;
			// row is kept in a field because it is created inside the scene builder.
			row = new GameObject("Row").AddComponent<StoreItem>();
			row.transform.parent = store.transform;
			row.Type = type;
			row.SaveKey = saveKey;
			row.Cost = cost;
			row.GrubCost = grubCost;
		});
	}

	[Fact]
	public void GrubsBuyOneMoreOfAUtility()
	{
		GameState.Instance.GrubCount = 5;
		Store(StoreItem.ItemType.Utility, GameState.SaveKey.HatchetCount, 600, 2);
		// Two grub buys at 2 each take 5 grubs down to 1 and leave two hatchets.
		row.gameObject.SendMessage("buyItemWithGrubs");
		row.gameObject.SendMessage("buyItemWithGrubs");
		Assert.Equal(1, GameState.Instance.GrubCount);
		Assert.Equal(2, GameState.Instance.HatchetCount);
	}

	[Fact]
	public void AFlashSaleChargesItsOwnPrice()
	{
		GameState.Instance.GrubCount = 5;
		Store(StoreItem.ItemType.Flag, GameState.SaveKey.FlagItaly, 600, 4);
		// The sale price of 3 replaces the row's grub cost of 4, so 5 − 3 leaves 2, and the flag
		// becomes current.
		Assert.True(row.buyItem(false, 3));
		Assert.Equal(2, GameState.Instance.GrubCount);
		Assert.Equal(GameState.SaveKey.FlagItaly, GameState.Instance.CurrentFlag);
	}

	[Fact]
	public void AnOwnedCharacterIsChosenWithoutBeingChargedAgain()
	{
		GameState.Instance.Coins = 1000;
		GameState.Instance.SetBool(GameState.SaveKey.Character2, true);
		Store(StoreItem.ItemType.Character, GameState.SaveKey.Character2, 600, 5);
		// Character2 is already owned, so coins stay at 1000 and only the selection moves to 2.
		row.gameObject.SendMessage("buyItemWithCoins");
		Assert.Equal(1000, GameState.Instance.Coins);
		Assert.Equal(2, GameState.Instance.CurrentCharacter);
	}
}
