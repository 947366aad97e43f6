/*
 * Drives one row of the Facebook store list. Start reads the row's data dictionary from the
 * UIListItemContainer on the same object, fills the labels, thumbnail and level meter, and picks
 * which of the four display groups is visible. Buy clicks go through PerformBuyButtonOperation. It
 * either equips an owned item, passes real-money items to the hosting page with
 * Application.ExternalCall, or starts BuyItem's chain of purchase lock, nonce request,
 * FacebookManager.PurchaseItem and OnPurchaseProcessed. That last step deducts coins or grubs
 * locally, saves ownership or level in GameState, reports achievements and refreshes the row. The
 * events are static, so one pane's purchase notifies listeners across the whole store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookStorePane : MonoBehaviour 
{
	/// <summary>
	/// SetDisplayMode sets each display group's scale to 1 or 0, so several values share a group:
	/// CoinsNoGrubs shows the upgrade group, and GrubsNoCoins shows the coins-and-grubs group with
	/// its coin button hidden.
	/// </summary>
	public enum DisplayMode
	{
		CoinsGrubs,
		Upgrade,
		Equip,
		CoinsNoGrubs,
		FBCredits,
		GrubsNoCoins
	}
	
	public delegate void ItemEventHandler();
	/// <summary>
	/// Static, so subscribers hear every pane's events; panes attach
	/// OnFacebookCreditsPurchaseSuccessful and Failed here while an external credit purchase is
	/// pending.
	/// </summary>
	public static event ItemEventHandler FacebookCreditsPurchaseSuccessful;
	public static event ItemEventHandler FacebookCreditsPurchaseFailed;
	public static event ItemEventHandler CoinsUpdated;
	public static event ItemEventHandler GrubsUpdated;
	public static event ItemEventHandler ItemChanged;
	public static event ItemEventHandler NotEnoughCoins;
	public static event ItemEventHandler NotEnoughGrubs;
	public delegate void GearEventHandler(StoreItem.Gear gear);
	public static event GearEventHandler GearSelected;
	public static event ItemEventHandler SupplyDropBought;
	public static event ItemEventHandler LevelBought;
	
	public static event ItemEventHandler DownloadingWallpaper;
	
	public GameObject upgradeDisplay;
	public GameObject coinsGrubsDisplay;
	public GameObject equipDisplay;
	public GameObject fbCreditsDisplay;

	public GameObject quantityRoot;
	public SpriteText nameText;
	public SpriteText statusText;
	public GameObject meterObject;
	public Sprite thumbnailSprite;
	public SpriteText costText;
	public SpriteText grubsCostText;
	public SpriteText itemQuantityText;
	public SpriteText equipText;
	public Sprite equipCheck;
	public SpriteText UpgradeCoinsText;
	public SpriteText PurchaseCoinsText;
	public SpriteText PurchaseGrubsText;
	public SpriteText FBCreditsCostText;
	
	public AudioClip SndBuy;
	public AudioClip SndGrubBuy;
	public AudioClip VoSweet;
	public AudioClip SndSelect;
	
	/// <summary>
	/// Its length acts as the power-up maximum level: UpdateMeterFill shows one bar per level,
	/// power-up buys stop at this length, and reaching it triggers the upgrade objectives.
	/// </summary>
	public GameObject[] meterBars;
	
	/// <summary>
	/// Doubles as this item's GameState.SaveKey value, see SaveKey; Coins and Grubs purchases also
	/// send it to the page unchanged.
	/// </summary>
	private int purchaseId;
	private int coinPackId;
	/// <summary>
	/// Meaning depends on type: the power-up level, an owned flag of 0 or 1 for gear, characters
	/// and flags, and a running count for utilities after a purchase.
	/// </summary>
	private int currentLevel;
	private int cost;
	private int grubCost;
	
	private StoreItem.ItemType itemType;

	private string itemName;
	
	/// <summary>
	/// Carries the currency choice across the nonce callback, because OnPurchaseNonceRetrieved
	/// receives only the nonce.
	/// </summary>
	private bool isUsingCoins = true;
	
	/// <summary>
	/// SetCoinCost reads this to pick the upgrade label; it holds the enum's first value,
	/// CoinsGrubs, until SetDisplayMode runs.
	/// </summary>
	private FacebookStorePane.DisplayMode currentDisplayMode;
	
	private bool isEquipped;

	public GameState.SaveKey SaveKey 
	{
		get 
		{
			// A direct cast of purchaseId, so the numeric ids in the row data must match
			// GameState.SaveKey values.
			return (GameState.SaveKey) purchaseId;
		}
	}
	
	public int Cost
	{
		get
		{
			return cost;
		}
	}
	
	public int GrubCost
	{
		get
		{
			return grubCost;
		}
	}
	
	public string ItemName
	{
		get
		{
			return itemName;
		}
	}
	
	public StoreItem.ItemType Type
	{
		get
		{
			return itemType;
		}
	}
	
	public Material[] thumbnailMaterials;

	/// <summary>
	/// Invokes every subscribed pane, not just the one that started the purchase, then logs the
	/// delegate.
	/// </summary>
	public static void FireEventFacebookCreditsPurchaseSuccessful()
	{
		if(FacebookCreditsPurchaseSuccessful != null)
		{
			FacebookCreditsPurchaseSuccessful();
		}
		Debug.Log(FacebookCreditsPurchaseSuccessful);
	}
	
	public static void FireEventFacebookCreditsPurchaseFailed()
	{
		if(FacebookCreditsPurchaseFailed != null)
		{
			FacebookCreditsPurchaseFailed();
		}
		Debug.Log(FacebookCreditsPurchaseFailed);
	}
	
	public static void FireEventCoinsUpdated()
	{
		if(CoinsUpdated != null)
		{
			CoinsUpdated();
		}
		
		Debug.Log(CoinsUpdated);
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
	
	public static void FireEventNotEnoughCoins()
	{
		if (NotEnoughCoins != null)
		{
			NotEnoughCoins();
		}
	}
	
	public static void FireEventNotEnoughGrubs()
	{
		if (NotEnoughGrubs != null)
		{
			NotEnoughGrubs();
		}
	}
	
	/// <summary>
	/// The gear lookup and the StoreItem.LastGearSelected update happen only when at least one
	/// handler is attached.
	/// </summary>
	public static void FireEventGearSelected(GameState.SaveKey saveKey)
	{
		if (GearSelected != null)
		{
			StoreItem.Gear selectedGear = SaveKeyStoreItemMap.GetGearBySaveKey(saveKey);
			StoreItem.LastGearSelected = selectedGear;
			GearSelected(selectedGear);
		}
	}
	
	public static void FireEventSupplyDropBought()
	{
		if (SupplyDropBought != null)
		{
			SupplyDropBought();
		}
	}	
	
	public static void FireEventLevelBought()
	{
		if (LevelBought != null)
		{
			LevelBought();
		}
	}	
	
	public static void FireEventDownloadingWallpaper()
	{
		if(DownloadingWallpaper != null)
		{
			DownloadingWallpaper();
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Data must be a Dictionary<string, object>. Each value is unboxed with a direct cast, so
		// a key holding a different boxed type throws InvalidCastException, and a missing key
		// throws KeyNotFoundException.
		UIListItemContainer container = gameObject.GetComponent<UIListItemContainer>();
		Dictionary<string, object> currentItem = (Dictionary<string, object>) container.Data;
		
		SetPurchaseId((int)currentItem["purchaseId"]);
		SetName((string)currentItem["name"]);
		SetStatus((string)currentItem["status"]);
		// This runs before SetItemType and SetDisplayMode, so its type and mode checks see default
		// values; the call near the end of Start repeats it with both set.
		SetCoinCost((int)currentItem["cost"]);
		SetGrubsCost((int)currentItem["grubCost"]);
		SetLevel((int)currentItem["currentLevel"]);
		SetItemType((StoreItem.ItemType) (int) currentItem["itemType"]);
		
		UpdateSprite(
			(int)currentItem["materialIndex"],
				(Vector2) currentItem["thumbnailLowerLeft"],
				(Vector2) currentItem["thumbnailSize"]);
		
		FacebookStorePanel.FacebookStoreCategory gameMode = (FacebookStorePanel.FacebookStoreCategory) (int)currentItem["currentCategory"];
		StoreItem.ItemType itemGameMode = (StoreItem.ItemType) (int)currentItem["itemType"];
		
		// Branch order matters. Owned items other than power-ups, utilities, level-ups and supply
		// drops show Equip, e.g. a gear row with currentLevel 1. FB-credit gear also reaches Equip
		// through the next branch when its level is 0 but its saved bool is true. After that,
		// category picks FBCredits or Upgrade. Then costs decide: cost 0 with grubCost 50 gives
		// GrubsNoCoins, cost 200 with grubCost 0 gives CoinsNoGrubs, and both positive gives
		// CoinsGrubs.
		if (itemGameMode != StoreItem.ItemType.PowerUp 
				&& itemGameMode != StoreItem.ItemType.Utility 
				&& itemGameMode != StoreItem.ItemType.LevelUp
				&& itemGameMode != StoreItem.ItemType.SupplyDrop
				&& (int)currentItem["currentLevel"] > 0)
		{
			SetDisplayMode(DisplayMode.Equip);
		}
		else if (itemGameMode == StoreItem.ItemType.FBCreditGearPurchase && GameState.Instance.GetBool(SaveKey))
		{
			SetDisplayMode(DisplayMode.Equip);
		}
		else if ((int)currentItem["currentCategory"] == (int)FacebookStorePanel.FacebookStoreCategory.FacebookCredits)
		{
			SetDisplayMode(DisplayMode.FBCredits);
		}
		else if ((int)currentItem["currentCategory"] == (int)FacebookStorePanel.FacebookStoreCategory.PowerUps)
		{
			SetDisplayMode(DisplayMode.Upgrade);
		}
		else if(Cost <= 0 && GrubCost > 0)
		{
			SetDisplayMode(DisplayMode.GrubsNoCoins);
		}
		else
		{
			SetDisplayMode(GrubCost > 0 ? DisplayMode.CoinsGrubs : DisplayMode.CoinsNoGrubs);
		}
		
		UpdateQuantity(); 
		// Repeated now that itemType and currentDisplayMode are set, so the upgrade and Facebook
		// Credits labels match this row.
		SetCoinCost((int)currentItem["cost"]); 
		UpdateEquipStatus();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Refreshes state that other panes may have changed while this one was hidden. On first
	/// activation Unity runs OnEnable before Start, so these calls see purchaseId 0 and the default
	/// item type; Start repeats them after loading the data.
	/// </summary>
	void OnEnable ()
	{
		UpdateEquipStatus();
		UpdateQuantity();
	}
	
	/// <summary>
	/// Only utilities show a quantity, read from the saved int for SaveKey; every other type hides
	/// the quantity root.
	/// </summary>
	public void UpdateQuantity()
	{
		if(itemType == StoreItem.ItemType.Utility)
		{
			Debug.Log("Quantity enabled");
			SetQuantityEnabled(true);
			SetItemQuantity(GameState.Instance.GetInt(SaveKey));
		}
		else
		{
			SetQuantityEnabled(false);
		}
	}
	
	/// <summary>
	/// Bars with an index below currentLevel move to z -1 and the rest to z 10. With 5 bars and
	/// currentLevel 2, bars 0 and 1 sit at -1 and bars 2 to 4 at 10. A level above the bar count
	/// fills every bar.
	/// </summary>
	public void UpdateMeterFill()
	{
		int length = meterBars.Length;
		for(int i = 0; i < length; i++)
		{
			if(i + 1 <= currentLevel)
			{
				Vector3 tempPosition = meterBars[i].transform.localPosition;
				tempPosition.z = -1;
				meterBars[i].transform.localPosition = tempPosition;
			}
			else
			{
				Vector3 tempPosition = meterBars[i].transform.localPosition;
				tempPosition.z = 10;
				meterBars[i].transform.localPosition = tempPosition;
			}
		}
	}
	
	public void SetPurchaseId(int value)
	{
		purchaseId = value;
	}
	
	public void SetItemType(StoreItem.ItemType itemType)
	{
		this.itemType = itemType;
	}
	
	public void SetName(string value)
	{
		nameText.Text = value;
		itemName = value;
	}
	
	public void SetStatus(string value)
	{
		statusText.Text = value;
	}
	
	public void SetQuantityEnabled(bool value)
	{
		// Hides by scaling to zero rather than deactivating, so the object stays active; the
		// display groups are hidden the same way.
		quantityRoot.transform.localScale = value ? new Vector3(1, 1, 1) : new Vector3(0, 0, 0);
	}
	
	public void SetItemQuantity(int value)
	{
		itemQuantityText.Text = value.ToString();
	}
	
	public void SetLevel(int value)
	{
		currentLevel = value;
		// Redraws the meter at once, so meterBars must already be assigned when Start calls this.
		UpdateMeterFill();
	}
	
	public void SetDisplayMode(DisplayMode displayMode)
	{
		Debug.Log(displayMode);
		// Only CoinsNoGrubs and FBCredits touch meterObject, and both hide it; no mode scales it
		// back up. Likewise, no other mode restores the CoinsBuyButton hidden for GrubsNoCoins.
		switch(displayMode)
		{
		case DisplayMode.CoinsGrubs:
			coinsGrubsDisplay.transform.localScale = new Vector3(1, 1, 1);
			upgradeDisplay.transform.localScale = new Vector3(0, 0, 0);
			fbCreditsDisplay.transform.localScale = new Vector3(0, 0, 0);
			equipDisplay.transform.localScale = new Vector3(0, 0, 0);
			break;
		
		case DisplayMode.Equip:
			coinsGrubsDisplay.transform.localScale = new Vector3(0, 0, 0);
			upgradeDisplay.transform.localScale = new Vector3(0, 0, 0);
			fbCreditsDisplay.transform.localScale = new Vector3(0, 0, 0);
			equipDisplay.transform.localScale = new Vector3(1, 1, 1);
			break;
		
		case DisplayMode.Upgrade:
			coinsGrubsDisplay.transform.localScale = new Vector3(0, 0, 0);
			upgradeDisplay.transform.localScale = new Vector3(1, 1, 1);
			fbCreditsDisplay.transform.localScale = new Vector3(0, 0, 0);
			equipDisplay.transform.localScale = new Vector3(0, 0, 0);
			break;
			
		case DisplayMode.CoinsNoGrubs:
			coinsGrubsDisplay.transform.localScale = new Vector3(0, 0, 0);
			upgradeDisplay.transform.localScale = new Vector3(1, 1, 1);
			equipDisplay.transform.localScale = new Vector3(0, 0, 0);
			fbCreditsDisplay.transform.localScale = new Vector3(0, 0, 0);
			meterObject.transform.localScale = new Vector3(0, 0, 0);
			break;
			
		case DisplayMode.FBCredits:
			coinsGrubsDisplay.transform.localScale = new Vector3(0, 0, 0);
			upgradeDisplay.transform.localScale = new Vector3(0, 0, 0);
			equipDisplay.transform.localScale = new Vector3(0, 0, 0);
			fbCreditsDisplay.transform.localScale = new Vector3(1, 1, 1);
			meterObject.transform.localScale = new Vector3(0, 0, 0);
			break;
			
		case DisplayMode.GrubsNoCoins:
			coinsGrubsDisplay.transform.localScale = new Vector3(1, 1, 1);
			upgradeDisplay.transform.localScale = new Vector3(0, 0, 0);
			fbCreditsDisplay.transform.localScale = new Vector3(0, 0, 0);
			equipDisplay.transform.localScale = new Vector3(0, 0, 0);
			// FindChild returns null when no child has that name, and this line would then throw.
			coinsGrubsDisplay.transform.FindChild("CoinsBuyButton").transform.localScale = new Vector3(0, 0, 0);
			break;
		}
		currentDisplayMode = displayMode;
	}
	
	/// <summary>
	/// Equipped state comes from GameState: gear and FB-credit gear by looking up the gear for
	/// SaveKey, characters by index, and flags by save key. Any other type leaves the equip label
	/// unchanged.
	/// </summary>
	public void UpdateEquipStatus()
	{
		if(Type == StoreItem.ItemType.Gear)
		{
			if (GameState.Instance.IsGearEquipped(SaveKeyStoreItemMap.GetGearBySaveKey(SaveKey)))
			{
				SetEquipped(true);
			}
			else
			{
				SetEquipped(false);
			}
		}
		else if (Type == StoreItem.ItemType.Character)
		{
			if (GameState.Instance.CurrentCharacter == GameState.GetCharacterIndex(SaveKey))
			{
				SetEquipped(true);
			}
			else
			{
				SetEquipped(false);
			}
		}
		else if (Type == StoreItem.ItemType.Flag)
		{
			if (GameState.Instance.CurrentFlag == SaveKey)
			{
				SetEquipped(true);
			}
			else
			{
				SetEquipped(false);
			}
		}
		else if(Type == StoreItem.ItemType.FBCreditGearPurchase)
		{
			if (GameState.Instance.IsGearEquipped(SaveKeyStoreItemMap.GetGearBySaveKey(SaveKey)))
			{
				SetEquipped(true);
			}
			else
			{
				SetEquipped(false);
			}
		}
	}
	
	public void UpdateSprite(int materialIndex, Vector2 lowerLeft, Vector2 widthHeight)
	{
		// pixelPerfect is on only while the material, pixel rectangle and camera are applied. It
		// is turned off before SetSize scales the resulting width and height to 65 percent, so 100
		// by 80 becomes 65 by 52. materialIndex must be a valid index into thumbnailMaterials.
		thumbnailSprite.pixelPerfect = true;
		thumbnailSprite.SetMaterial(thumbnailMaterials[materialIndex]);
		thumbnailSprite.SetLowerLeftPixel(lowerLeft);
		thumbnailSprite.SetPixelDimensions(widthHeight);
		thumbnailSprite.SetCamera(FacebookManager.Instance.friendsCamera);
		thumbnailSprite.UpdateUVs();
		thumbnailSprite.pixelPerfect = false;
		
		thumbnailSprite.SetSize(thumbnailSprite.width * 0.65f, thumbnailSprite.height * 0.65f);
	}
	
	public void SetCoinCost(int value)
	{
		// Stores the cost and writes it, formatted by AddCommasToNumberString, into three labels.
		// In Upgrade mode the upgrade label gets an "Upgrade " prefix, and the cost 999999 shows
		// "Fully Upgraded!" instead.
		cost = value;
		costText.Text = FacebookUiUtils.AddCommasToNumberString(value.ToString());
		
		if(currentDisplayMode == DisplayMode.Upgrade)
		{
			if(value != 999999)
			{
				UpgradeCoinsText.Text = "Upgrade " + FacebookUiUtils.AddCommasToNumberString(value.ToString());
			}
			else
			{
				UpgradeCoinsText.Text = "Fully Upgraded!";
			}
		}
		else
		{
			UpgradeCoinsText.Text = FacebookUiUtils.AddCommasToNumberString(value.ToString());
		}
		
		PurchaseCoinsText.Text = FacebookUiUtils.AddCommasToNumberString(value.ToString());

         // The credit price is the coin cost value itself; no rate is applied to it.
         float coinsToFBCreditsCostConversionRate = value;

		// An owned FB-credit item shows "Purchased" whatever its price. For the other real-money
		// types the label is singular only for exactly 1: cost 1 gives "1 Facebook Credit", cost 5
		// gives "5 Facebook Credits".
		if(Type == StoreItem.ItemType.FBCreditItemPurchase && GameState.Instance.GetBool(SaveKey))
		{

			Debug.Log(SaveKey + "//" +GameState.Instance.GetBool(SaveKey));
			
			FBCreditsCostText.Text = "Purchased";
		}
		else if (Type == StoreItem.ItemType.Coins
	          || Type == StoreItem.ItemType.Grubs
	          || Type == StoreItem.ItemType.FBCreditItemPurchase
	          || Type == StoreItem.ItemType.FBCreditGearPurchase)
		{
			if (coinsToFBCreditsCostConversionRate == 1)
			{
				FBCreditsCostText.Text = coinsToFBCreditsCostConversionRate + " Facebook Credit";
			}
			else
			{
				FBCreditsCostText.Text = coinsToFBCreditsCostConversionRate + " Facebook Credits";
			}
			// Narrows the status label, then sets its existing text again under the new width.
			statusText.maxWidth = 10;
			statusText.Text = statusText.Text; 
		}
	}
	
	public void SetGrubsCost(int value)
	{
		grubCost = value;
		grubsCostText.Text = value.ToString();
		PurchaseGrubsText.Text = value.ToString();
	}
	
	public void OnCoinBuyButtonClicked()
	{
		Debug.Log(SaveKey);
		Debug.Log(FacebookManager.Instance.GetPurchaseIdFromMapBySaveKey(SaveKey));
		Debug.Log((int)SaveKey);
		Debug.Log("OnCoinBuyButtonClicked()");
		 // Refreshes the quantity straight away; the refresh that reflects a completed purchase
		 // happens later, in OnPurchaseProcessed.
		 PerformBuyButtonOperation(true);
		 UpdateQuantity();
	}
	
	public void OnGrubsBuyButtonClicked()
	{
		Debug.Log("OnGrubsBuyButtonClicked()");
		
		// A zero grub cost makes the grub button do nothing, except for FB-credit gear, which is
		// bought with Facebook credits whichever button was used.
		if(GrubCost == 0 && itemType != StoreItem.ItemType.FBCreditGearPurchase)
		    return;
		
		PerformBuyButtonOperation(false);
		UpdateQuantity();
	}
	
	private void PerformBuyButtonOperation(bool isUsingCoins)
	{
		Debug.Log(Type);

		this.isUsingCoins = isUsingCoins;
		
		// Owned items are equipped here without a purchase. Unowned ones go through BuyItem, or
		// for real-money types through Application.ExternalCall to the hosting page.
		switch(Type)
		{
		case StoreItem.ItemType.PowerUp:
			// Power-ups stop at the meter length: with 5 bars, a row at level 5 ignores the click.
			if (currentLevel < meterBars.Length)
			{
				BuyItem(isUsingCoins);
			}
			break;
		case StoreItem.ItemType.Character:
			if (currentLevel == 0) // Character not yet bought
			{
				BuyItem(isUsingCoins);
			}
			else 
			{
				Debug.Log("Character already purchased");
				// Selecting an owned character switches to it, reloads the mesh and plays the
				// select sound; character index 6 also plays VoSweet.
				int characterIndex = GameState.GetCharacterIndex(SaveKey);
				GameState.Instance.CurrentCharacter = characterIndex;
				StartCoroutine(LoadCharacter());

				if (GameState.Instance.CurrentCharacter == 6)
				{
					AudioMgr.Instance.PlayAtVolume(VoSweet, 1.0f);
				}
				
				AudioMgr.Instance.PlayAtVolume(SndSelect, 1.0f);
				FireEventItemChanged();
				SetDisplayMode(DisplayMode.Equip);
			}
			break;

		case StoreItem.ItemType.Gear:
			if (currentLevel == 0)
			{
				BuyItem(isUsingCoins);
			}
			else
			{
				StoreItem.NameOfLastGearSelected = ItemName;
				
				FireEventGearSelected(SaveKey);
				
				FireEventItemChanged();
			}
			break;
		
		case StoreItem.ItemType.Utility:
			BuyItem(isUsingCoins);
			break;
		
		case StoreItem.ItemType.Flag:
			if (currentLevel == 0)
			{
				BuyItem(isUsingCoins);
			}
			else
			{
				GameState.Instance.CurrentFlag = SaveKey;
				FireEventItemChanged();
			}
			break;
		
		case StoreItem.ItemType.Coins:
			// Sends the raw purchaseId, whereas the FB-credit cases below first map the save key
			// through GetPurchaseIdFromMapBySaveKey. The row's GrubCost is recorded on
			// FacebookManager as the tentative amount.
			Application.ExternalCall("requestFacebookCoinPurchase", purchaseId);
			FacebookManager.Instance.TentativeCoinPurchaseAmount = GrubCost;
			break;		
		
		case StoreItem.ItemType.Grubs:
			Application.ExternalCall("requestFacebookCoinPurchase", purchaseId);
			FacebookManager.Instance.TentativeGrubsPurchaseAmount = GrubCost;
			break;
			
		case StoreItem.ItemType.FBCreditGearPurchase:
			Debug.Log("CLICKED THE RIB");
			
			// For an unowned item, asks the page for a credit purchase and listens on the static
			// credit events. Each click while still unowned adds another pair of handlers.
			// OnFacebookCreditsPurchaseFailed removes one pair; on success, only the item-purchase
			// type removes them.
			if(!GameState.Instance.GetBool(SaveKey, false))
			{
				Debug.Log("requestFacebookCoinPurchase: " + purchaseId.ToString());
				Debug.Log(FacebookManager.Instance.GetPurchaseIdFromMapBySaveKey((GameState.SaveKey) purchaseId));
				Application.ExternalCall("requestFacebookCoinPurchase", FacebookManager.Instance.GetPurchaseIdFromMapBySaveKey((GameState.SaveKey) purchaseId));
				
				FacebookManager.Instance.TentativeItemToBuy = SaveKey;
				FacebookCreditsPurchaseSuccessful += OnFacebookCreditsPurchaseSuccessful;
				FacebookCreditsPurchaseFailed += OnFacebookCreditsPurchaseFailed;
			}
			else
			{
				StoreItem.NameOfLastGearSelected = ItemName;
				
				FireEventGearSelected(SaveKey);
				
				FireEventItemChanged();
			}
			
			break;
		
		case StoreItem.ItemType.FBCreditItemPurchase:
			if(!GameState.Instance.GetBool(SaveKey, false))
			{
				Debug.Log("requestFacebookCoinPurchase: " + purchaseId.ToString());
				Debug.Log(FacebookManager.Instance.GetPurchaseIdFromMapBySaveKey((GameState.SaveKey) purchaseId));
				Application.ExternalCall("requestFacebookCoinPurchase", FacebookManager.Instance.GetPurchaseIdFromMapBySaveKey((GameState.SaveKey) purchaseId));
				
				FacebookManager.Instance.TentativeItemToBuy = SaveKey;
				FacebookCreditsPurchaseSuccessful += OnFacebookCreditsPurchaseSuccessful;
				FacebookCreditsPurchaseFailed += OnFacebookCreditsPurchaseFailed;
			}
			break;
		
		case StoreItem.ItemType.LevelUp:
			// Level purchases stop once GameState.CurrentLevel reaches 75; OnPurchaseProcessed
			// checks the same cap again.
			if(GameState.Instance.CurrentLevel < 75)
			{
				BuyItem(isUsingCoins);
			}
			break;
		
		case StoreItem.ItemType.SupplyDrop:
			BuyItem(isUsingCoins);
			break;
		}
	}
	
	private void OnLevelUpPurchaseProcessed()
	{
		
	}
	
	/// <summary>
	/// Runs on every pane still subscribed. Item purchases unsubscribe and show "Purchased"; any
	/// other type switches to Equip and stays subscribed.
	/// </summary>
	public void OnFacebookCreditsPurchaseSuccessful()
	{
		Debug.Log("OnFacebookCreditsPurchaseSuccessful()");
		
		if(Type == StoreItem.ItemType.FBCreditItemPurchase)
		{
			FacebookCreditsPurchaseSuccessful -= OnFacebookCreditsPurchaseSuccessful;
			FacebookCreditsPurchaseFailed -= OnFacebookCreditsPurchaseFailed;
	
			FBCreditsCostText.Text = "Purchased";
		}
		else
		{
			SetDisplayMode(DisplayMode.Equip);
		}
		
		AudioMgr.Instance.PlayAtVolume(SndBuy, 1.0f);
	}
	
	public void OnFacebookCreditsPurchaseFailed()
	{
		Debug.Log("OnFacebookCreditsPurchaseFailed()");
		FacebookCreditsPurchaseSuccessful -= OnFacebookCreditsPurchaseSuccessful;
		FacebookCreditsPurchaseFailed -= OnFacebookCreditsPurchaseFailed;
	}
	
	public void SetEquipped(bool value)
	{
		switch(value)
		{
		case false:
			equipText.Text = "Equip";
			equipCheck.transform.localScale = new Vector3(0, 0, 0);
			isEquipped = false;
		break;
		case true:
			equipText.Text = "Equipped!";
			equipCheck.transform.localScale = new Vector3(1, 1, 1);
			isEquipped = true;
		break;
		}
	}
	
	private void BuyItem(bool isUsingCoins)
	{

		// The purchase lock allows one purchase in flight: a click while it is held is dropped,
		// and OnPurchaseProcessed releases it.
		if (FacebookManager.Instance.GetPurchaseLock())
			return;
		
		FacebookManager.Instance.SetPurchaseLock(true);
		FacebookManager.Instance.GetNonce(OnPurchaseNonceRetrieved);
	}
	
	private void OnPurchaseNonceRetrieved(string nonce)
	{
		Debug.Log("NONCE RETRIEVED: " + nonce);
		
		// Cost, GrubCost and SaveKey are read when the nonce arrives, not when the button was
		// clicked; the currency comes from the isUsingCoins field.
		StoreItemInfo itemToPurchaseInfo = new StoreItemInfo();
		itemToPurchaseInfo.coinCost = Cost;
		itemToPurchaseInfo.grubCost = GrubCost;
		itemToPurchaseInfo.saveKey = SaveKey;
		
		FacebookManager.Instance.PurchaseItem(itemToPurchaseInfo, isUsingCoins, false, OnPurchaseProcessed, nonce, null);
	}
	
	/// <summary>
	/// Used after a level purchase: hides the loading dialog and saves the player with the fresh
	/// nonce.
	/// </summary>
	private void OnSavePlayerNonceRetrieved(string nonce)
	{
		Debug.Log("NONCE RETRIEVED: " + nonce);
		LoadingDialog.Instance.Hide();
		FacebookManager.Instance.SavePlayerInfo(nonce);
	}
	
	private void OnPurchaseProcessed(string data, bool isUsingCoins)
	{
		Debug.Log("OnPurchaseProcessed");

		Debug.Log(data);
		Debug.Log(isUsingCoins);
		
		FacebookManager.NonceRetrieved -= OnPurchaseNonceRetrieved;
		// The lock is released before the reply is checked, so a failed or rejected purchase also
		// frees it.
		FacebookManager.Instance.SetPurchaseLock(false);
		
		string cleanedSaveData = FacebookManager.GetDecryptedString(data);
		Debug.Log(cleanedSaveData);
		
		// The decrypted reply decides the outcome: "success" continues, "failed" shows an error
		// dialog, and any other text is reported as not enough of the currency used.
		if (cleanedSaveData != "success")
		{
			if (cleanedSaveData != "failed")
			{
				if (isUsingCoins)
				{
					FireEventNotEnoughCoins();
				}
				else
				{
					FireEventNotEnoughGrubs();
				}
			}
			else
			{
				OkayButtonDialog.Instance.Show("ERROR", "There was an issue processing this purchase!");
			}
			return;
		}
		
		// Deducts the price from the local balance. Utilities add one to their count, so 2 becomes
		// 3 and is saved as an int. Other non-power-up types are marked owned with level 1.
		// Power-ups are advanced in the switch below.
		if (isUsingCoins) // Is using Coins
		{
			GameState.Instance.Coins -= Cost;
			
			AudioMgr.Instance.PlayAtVolume(SndBuy, 1.0f);
			FireEventCoinsUpdated();
			
			if(Type == StoreItem.ItemType.Utility)
			{
				currentLevel += 1;
				GameState.Instance.SetInt(SaveKey, currentLevel);
			}
			else if(Type != StoreItem.ItemType.PowerUp)
			{
				currentLevel = 1;
				GameState.Instance.SetBool(SaveKey, true);
			}
		}
		else // Is using Grubs
		{
			GameState.Instance.GrubCount -= GrubCost;
			AudioMgr.Instance.PlayAtVolume(SndGrubBuy, 1.0f);
			FireEventGrubsUpdated();

			if(Type == StoreItem.ItemType.Utility)
			{
				currentLevel += 1;
				GameState.Instance.SetInt(SaveKey, currentLevel);
			}
			else if(Type != StoreItem.ItemType.PowerUp)
			{
				currentLevel = 1;
				GameState.Instance.SetBool(SaveKey, true);
			}
		}

		switch(Type)
		{
		case StoreItem.ItemType.PowerUp:
			Debug.Log("Upgrade");
			// The level rises by one, is saved under SaveKey, and is copied into the matching
			// GameState level property for the four listed keys.
			currentLevel += 1;
			GameState.Instance.SetInt(SaveKey, currentLevel);
			AudioMgr.Instance.PlayAtVolume(SndBuy, 1.0f);

			switch(SaveKey)
			{
			case GameState.SaveKey.MegaCoinLevel:
					GameState.Instance.MegaCoinLevel = currentLevel;
					break;
			case GameState.SaveKey.CoinMagnetLevel:
					GameState.Instance.CoinMagnetLevel = currentLevel;
					break;
			case GameState.SaveKey.BoostLevel:
					GameState.Instance.BoostLevel = currentLevel;
				break;
			case GameState.SaveKey.CoinValueLevel:
					GameState.Instance.CoinValueLevel = currentLevel;
					break;
			}
			
			Debug.Log("Save Keys Passed");
			
			int meterBarsLength = meterBars.Length;
			// Maxing this power-up earns Upgrade0, and maxing all four earns Upgrade1. Player info
			// is then saved through a new nonce behind a loading dialog.
			if(currentLevel == meterBarsLength)
			{
				F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.Upgrade0", 1.0f);
				GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Upgrade0, true);
				
				if(GameState.Instance.MegaCoinLevel == meterBarsLength
					&& GameState.Instance.CoinMagnetLevel == meterBarsLength
					&& GameState.Instance.BoostLevel == meterBarsLength
					&& GameState.Instance.CoinValueLevel == meterBarsLength
				  )
				{
					F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.Upgrade1", 1.0f);
					GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Upgrade1, true);
				}
				
				LoadingDialog.Instance.Show("Updating Player Info");	
				FacebookManager.Instance.GetNonce(OnAchievementEarnedNonceRetrieved);
			}
			Debug.Log("AchievementsPassed");
			// Both tables are indexed by the new level, so they need an entry at index
			// meterBars.Length for the fully upgraded state.
			SetCoinCost(StoreItem.MeterCosts[currentLevel]);
			SetStatus(Localization.instance.Get(StoreItem.PowerUpDescriptions[SaveKey][currentLevel]));
			break;
		
		case StoreItem.ItemType.Gear:
		case StoreItem.ItemType.FBCreditGearPurchase:
			
			// Notifications appear at 3 and 6 bought. The first achievement reports
			// TotalGearBought / 6 capped at 1, and the second reports TotalGearBought / 12, so 4
			// bought reports 0.67 and 0.33. Objectives are set at exactly 6 and exactly 10, and
			// player info is then saved.
			StoreItem.NameOfLastGearSelected = ItemName;
			GameState.Instance.TotalGearBought ++;
			bool isObjectiveEarned = false;
			
			if(GameState.Instance.TotalGearBought == 3 || GameState.Instance.TotalGearBought == 6)
			{
				GameState.Instance.DisplayInGameNotification(GameState.GameNotification.GearNote);
			}
			
			float achievementPercent = GameState.Instance.TotalGearBought / 6f;
			if(achievementPercent > 1.0f)
			{
				achievementPercent = 1.0f;
			}
			F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.huntergatherer", achievementPercent);
			
			if(GameState.Instance.TotalGearBought == 6)
			{
				GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.GearBought1, true);
				isObjectiveEarned = true;
			}
			
			achievementPercent = GameState.Instance.TotalGearBought / 12f;
			F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.superhuntergatherer", achievementPercent);
			
			if(GameState.Instance.TotalGearBought == 10)
			{
				GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.GearBought2, true);
				isObjectiveEarned = true;
			}
			if(isObjectiveEarned)
			{
				LoadingDialog.Instance.Show("Updating Player Info");	
				FacebookManager.Instance.GetNonce(OnAchievementEarnedNonceRetrieved);
			}
			
			SetDisplayMode(DisplayMode.Equip);
			FireEventGearSelected(SaveKey);
			break;
		
		case StoreItem.ItemType.Flag:
			GameState.Instance.CurrentFlag = SaveKey;
			SetDisplayMode(DisplayMode.Equip);
			break;
		
		case StoreItem.ItemType.Character:
			int characterIndex = GameState.GetCharacterIndex(SaveKey);
			GameState.Instance.CurrentCharacter = characterIndex;
			StartCoroutine(LoadCharacter());
			if (GameState.Instance.CurrentCharacter == 6)
			{
				AudioMgr.Instance.PlayAtVolume(VoSweet, 1.0f);
			}
			SetDisplayMode(DisplayMode.Equip);
			break;
		
		case StoreItem.ItemType.Utility:
			// SpiritOfAdventureCount purchases report TotalSoAsBought / 5 capped at 1, so 3 bought
			// reports 0.6; the fifth earns Consumables1 and saves player info.
			if(SaveKey == GameState.SaveKey.SpiritOfAdventureCount)
			{
				GameState.Instance.TotalSoAsBought++;
				float percentage = GameState.Instance.TotalSoAsBought / 5.0f;
				if(percentage > 1.0f)
				{
					percentage = 1.0f;
				}
				
				F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.adventuresspirit", percentage);
				
				if(GameState.Instance.TotalSoAsBought == 5)
				{
					GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Consumables1, true);
					LoadingDialog.Instance.Show("Updating Player Info");	
					FacebookManager.Instance.GetNonce(OnAchievementEarnedNonceRetrieved);	
				}
			}
			else if(SaveKey == GameState.SaveKey.HerculesCount)
			{
				
			}
			break;
			
		case StoreItem.ItemType.LevelUp:
			if(GameState.Instance.CurrentLevel < 75)
			{
				// Raises the player level by one, fires the grub, item and level events, and saves
				// player info through OnSavePlayerNonceRetrieved, which hides the dialog.
				GameState.Instance.CurrentLevel ++;
				AudioMgr.Instance.PlayAtVolume(SndGrubBuy, 1.0f);
				FireEventGrubsUpdated();
				FireEventItemChanged();
				FireEventLevelBought();
				LoadingDialog.Instance.Show("Processing Sherpa...");		
				FacebookManager.Instance.GetNonce(OnSavePlayerNonceRetrieved);
			}
			break;	
			
		case StoreItem.ItemType.SupplyDrop:
				FireEventSupplyDropBought();
				FireEventGrubsUpdated();
				AudioMgr.Instance.PlayAtVolume(SndGrubBuy, 1.0f);
				FacebookStorePanel.Instance.BringInSupplyDropPopup();
			break;
		}
		// Common refresh for every successful purchase, run after the type-specific work.
		FireEventItemChanged();
		
		UpdateQuantity();
		UpdateMeterFill();
	}
	
	private void OnAchievementEarnedNonceRetrieved(string nonce)
	{
		Debug.Log("OnAchievementEarnedNonceRetrieved()");
		Debug.Log("NONCE: " + nonce);
		
		FacebookManager.Instance.SavePlayerInfo(nonce);
		LoadingDialog.Instance.Hide();
	}
	
	/// <summary>
	/// Static coroutine, run on whichever pane starts it. The old mesh is detached and destroyed,
	/// then the prefab named from the current character index is loaded, e.g. index 3 loads
	/// "AdventurerMesh-3"; Resources.Load gives null when no such prefab exists.
	/// </summary>
	public static IEnumerator LoadCharacter()
	{
		if (Adventurer.Instance.CurrentAdventurerMesh != null)
		{
			Adventurer.Instance.DetatchObjects();
			GameObject.Destroy(Adventurer.Instance.CurrentAdventurerMesh.gameObject);
		}
		
		string prefabName = "AdventurerMesh-" + GameState.Instance.CurrentCharacter;
		
		Adventurer.Instance.AdventurerMeshPrefab = Resources.Load(prefabName) as GameObject;
		
		// Waiting a frame lets the deferred Destroy complete, so UnloadUnusedAssets can release
		// the old mesh's assets; another frame passes before the forced collection.
		yield return null;
		
		Resources.UnloadUnusedAssets();
		
		yield return null;
		
		System.GC.Collect();
	}
}
