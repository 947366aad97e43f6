using UnityEngine;
using System.Collections.Generic;

// The Facebook build's store (the FacebookPanelManager's "FacebookStorePanel"): the store XML's items of one category as
// FacebookStorePane rows, the coin and grub counters, and the supply drop popup for a drop bought here
public class FacebookStorePanel : MonoBehaviour
{
	public enum FacebookStoreCategory
	{
		PowerUps,
		Utilities,
		Gear,
		Characters,
		Flags,
		Specials,
		FacebookCredits
	}
	
	public GameObject storePane;
	public UIScrollList scrollList;
	public SpriteText categoryText;
	public SpriteText coinsText;
	public SpriteText grubsText;
	public GameObject supplyDropPopup;
	
	private FacebookStoreCategory currentCategory = FacebookStoreCategory.PowerUps;
	
	private static FacebookStorePanel instance;
	public static FacebookStorePanel Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void OnEnable()
	{
		FacebookStorePane.CoinsUpdated += UpdateCounters;
		FacebookStorePane.GrubsUpdated += UpdateCounters;
		FacebookStorePane.NotEnoughCoins += OnNotEnoughCurrency;
		FacebookStorePane.NotEnoughGrubs += OnNotEnoughCurrency;
		FacebookStorePane.GearSelected += OnGearSelected;
		FacebookStorePane.ItemChanged += OnItemChanged;
		UpdateCounters();
	}
	
	void OnDisable()
	{
		FacebookStorePane.CoinsUpdated -= UpdateCounters;
		FacebookStorePane.GrubsUpdated -= UpdateCounters;
		FacebookStorePane.NotEnoughCoins -= OnNotEnoughCurrency;
		FacebookStorePane.NotEnoughGrubs -= OnNotEnoughCurrency;
		FacebookStorePane.GearSelected -= OnGearSelected;
		FacebookStorePane.ItemChanged -= OnItemChanged;
	}
	
	void UpdateCounters()
	{
		coinsText.Text = FacebookUiUtils.AddCommasToNumberString(GameState.Instance.Coins.ToString());
		grubsText.Text = FacebookUiUtils.AddCommasToNumberString(GameState.Instance.GrubCount.ToString());
	}
	
	// A gear bought or chosen is worn: in the first slot if it is free, else in the second
	void OnGearSelected(StoreItem.Gear gear)
	{
		if(!GameState.Instance.IsGearEquipped(gear))
		{
			GameState.Instance.SetGearAtIndex(GameState.Instance.GetGearAtIndex(0) == StoreItem.Gear.DefaultGear ? 0 : 1, gear);
		}
	}
	
	// Every row shows what is worn now
	void OnItemChanged()
	{
		for(int i = 0; i < scrollList.Count; i++)
		{
			scrollList.GetItem(i).gameObject.GetComponent<FacebookStorePane>().UpdateEquipStatus();
		}
	}
	
	// Short of coins or grubs: the packs sold for Facebook Credits
	void OnNotEnoughCurrency()
	{
		OkayButtonDialog.Instance.Show("NOT ENOUGH", "Get more in the Facebook Credits section!");
		SetCategory(FacebookStoreCategory.FacebookCredits);
	}
	
	// The rows of the current category, rebuilt from the store items and the save
	public void ResetList()
	{
		scrollList.ClearList(true);
		categoryText.Text = currentCategory.ToString();
		foreach(StoreItemInfo item in FacebookManager.Instance.storeItems)
		{
			if(item.isHidden || item.storeCategory != currentCategory)
				continue;
			int level = GameState.Instance.GetBool(item.saveKey) ? 1 : 0;
			int cost = item.coinCost;
			string status = item.itemDescription;
			if(item.itemType == StoreItem.ItemType.PowerUp || item.itemType == StoreItem.ItemType.Utility)
				level = GameState.Instance.GetInt(item.saveKey);
			if(item.itemType == StoreItem.ItemType.PowerUp)
			{
				cost = StoreItem.MeterCosts[level];
				status = Localization.instance.Get(StoreItem.PowerUpDescriptions[item.saveKey][level]);
			}
			else if(item.itemType == StoreItem.ItemType.LevelUp || item.itemType == StoreItem.ItemType.SupplyDrop)
				level = 0;
			UIListItemContainer row = (UIListItemContainer)scrollList.CreateItem(storePane);
			row.name = item.itemName.Replace(" ", "");
			row.Data = new Dictionary<string, object> {
				// A coin or grub pack has no save key: its id is its place in the list
				{"purchaseId", item.saveKey == GameState.SaveKey.ObjectiveNone ? scrollList.Count - 1 : (int)item.saveKey},
				{"name", item.itemName},
				{"status", status},
				{"cost", cost},
				{"grubCost", item.grubCost},
				{"currentLevel", level},
				{"itemType", (int)item.itemType},
				{"materialIndex", item.materialIndex},
				{"thumbnailLowerLeft", item.thumbnailCoordsBottomLeft},
				{"thumbnailSize", item.thumbnailCoordsWidthHeight},
				{"currentCategory", (int)currentCategory}
			};
		}
		scrollList.ScrollListTo(0.0f);
		UpdateCounters();
	}
	
	public void SetCategory(FacebookStoreCategory category)
	{
		currentCategory = category;
		ResetList();
	}
	
	// The category buttons
	void OnPowerUpsClicked()
	{
		SetCategory(FacebookStoreCategory.PowerUps);
	}
	
	void OnUtilitiesClicked()
	{
		SetCategory(FacebookStoreCategory.Utilities);
	}
	
	void OnGearClicked()
	{
		SetCategory(FacebookStoreCategory.Gear);
	}
	
	void OnCharactersClicked()
	{
		SetCategory(FacebookStoreCategory.Characters);
	}
	
	void OnFlagsClicked()
	{
		SetCategory(FacebookStoreCategory.Flags);
	}
	
	void OnSpecialsClicked()
	{
		SetCategory(FacebookStoreCategory.Specials);
	}
	
	void OnFacebookCreditsClicked()
	{
		SetCategory(FacebookStoreCategory.FacebookCredits);
	}
	
	void OnScrollUpButtonClicked()
	{
		scrollList.NudgeListUp(-1, 0.35f);
	}
	
	void OnScrollDownButtonClicked()
	{
		scrollList.NudgeListDown(-1, 0.35f);
	}
	
	void OnCloseButtonClicked()
	{
		GameObject.Find("FacebookPanelManager").GetComponent<UIPanelManager>().Dismiss();
		FacebookManager.Instance.HideBlackOverlay();
		GameState.Instance.WriteSaveDataToMemCard();
	}
	
	// A supply drop bought here spins at once
	public void BringInSupplyDropPopup()
	{
		FacebookInboxPanel.Instance.BringInSupplyDropPopup();
		supplyDropPopup.SendMessage("startSpin");
	}
}
