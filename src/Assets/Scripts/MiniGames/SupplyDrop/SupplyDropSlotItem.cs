using UnityEngine;

// This class represents a single SupplyDropItem. Each item will usually be one of the store items available,
// or one of the many substance rewards.
public class SupplyDropSlotItem : MonoBehaviour
{
	// This float value will determine the chance that this item has to spawn. Higher numbers mean there is a higher
	// chance of the item spawning in the slot rather than the lower chance items.
	public float chanceToSpawn;
	
	// The icon that will be displayed in the slot.
	public GameObject Icon;
	
	// The store item that will be given to the user if this is to be returned in the slot.
	public StoreItem StoreItemReference;
	
	// If it's a Facebook store item, this is the reference to that item. 
	public StoreItemInfo storeItemInfoReference;
	
	// The Facebook item, currency type, and currency amount to be given out (in the callback).
	private StoreItemInfo facebookStoreItemToGive;
	private CurrencyType facebookCurrencyTypeToGive;
	private int facebookCurrencyAmountToGive;
	
	// This enums determines whether the item is a store item or a currency.
	public enum ItemType
	{
		Currency,
		StoreItem,
		FacebookStoreItem
	}
	public ItemType genericType;
	
	// The amount of currency to be given to the user if this item comes up in the slot.
	public int currencyAmount;
	
	// The type of currency to be given to the user if this item comes up in the slot.
	public enum CurrencyType
	{
		Coins,
		Grubs
	}
	public CurrencyType currencyType;
	
	// This is the number you can generate that will fall into the range that this slot item should come up.
	// For example, if this item has a percent chance of 25 percent, and it's the last item that will be generated
	// in the supply drop, then you can generate a number between 75 and 99, and this item will be the slot item displayed. 
	public float maxPercentRange;
	
	// The value that, when a single grub is converted to coins, it will be this amount. This allows the supply drop
	// slots to accurately assign percentage chance numbers to the items.
	public static int GrubCoinValue = 10000;

	public delegate void SupplyDropSlotItemEvent();

	public static event SupplyDropSlotItemEvent PurchaseNonceCompleted;
	
	public static void FireEventPurchaseNonceRetrieved()
	{
		if(PurchaseNonceCompleted != null)
		{
			PurchaseNonceCompleted();
		}
		Debug.Log("FireEventPurchaseProcessed()");
	}

	// This method will determine what and how much to give the user if this item is the one displayed
	// by the end of the slots' spin time.
	public bool GiveReward()
	{
		switch (genericType)
		{
		case ItemType.Currency:
		{
			if (GameState.FACEBOOK)
			{
				facebookCurrencyTypeToGive = currencyType;
				facebookCurrencyAmountToGive = currencyAmount;
				PurchaseNonceCompleted += OnPurchaseNonceCompleted;
			}
			if (this.currencyType == CurrencyType.Coins)
			{
				GameState.Instance.Coins += currencyAmount;
				StoreItem.FireEventCoinsUpdated();
				Debug.Log("Gave coin reward of: " + currencyAmount);
				return true;
			}
			else if (this.currencyType == CurrencyType.Grubs)
			{
				GameState.Instance.GrubCount += currencyAmount;
				StoreItem.FireEventGrubsUpdated();
				Debug.Log("Gave grub reward of: " + currencyAmount);
				return true;
			}
		}
			break;
		case ItemType.StoreItem:
		{
			if (StoreItemReference.Type != StoreItem.ItemType.Utility)
			{
				if (!GameState.Instance.GetBool(StoreItemReference.SaveKey))
				{
					GameState.Instance.SetBool(StoreItemReference.SaveKey, true);
					StoreItem.FireEventItemChanged();
					Debug.Log("don't have yet! unlocking");
				}
			}
			else
			{
				int utilityCount = GameState.Instance.GetInt(StoreItemReference.SaveKey) + 1;
				GameState.Instance.SetInt(StoreItemReference.SaveKey, utilityCount);
				StoreItem.FireEventItemChanged();
				Debug.Log("got utility. incrementing to " + utilityCount);
			}
		}
			break;
		case ItemType.FacebookStoreItem:
		{
			facebookStoreItemToGive = storeItemInfoReference;
			FacebookManager.Instance.GetNonce(OnPurchaseItemNonceRetrieved);
			if (storeItemInfoReference.itemType != StoreItem.ItemType.Utility)
			{
				if (!GameState.Instance.GetBool(storeItemInfoReference.saveKey))
				{
					GameState.Instance.SetBool(storeItemInfoReference.saveKey, true);
					StoreItem.FireEventItemChanged();
					Debug.Log("don't have yet! unlocking");
				}
			}
			else
			{
				int utilityCount = GameState.Instance.GetInt(storeItemInfoReference.saveKey) + 1;
				GameState.Instance.SetInt(storeItemInfoReference.saveKey, utilityCount);
				StoreItem.FireEventItemChanged();
				Debug.Log("got utility. incrementing to " + utilityCount);
			}
		}
			break;
		default:
			break;
		}
		return false;
	}
	
	// This is called when the given currency nonce has been retrieved.
	private void OnGiveCurrencyNonceRetrieved(string nonce)
	{
		Debug.Log ("OnGiveCurrencyNonceRetrieved():" + nonce);
		Debug.Log (facebookCurrencyAmountToGive.ToString());
		switch(facebookCurrencyTypeToGive)
		{
		case CurrencyType.Coins:
			FacebookManager.Instance.GiveCoins(facebookCurrencyAmountToGive, nonce);
			break;
		case CurrencyType.Grubs:
			FacebookManager.Instance.GiveGrubs(facebookCurrencyAmountToGive, nonce);
			break;
		default:
			break;
		}
	}
	
	// This is a callback, called when the purchase nonce has been retrieved.
	private void OnPurchaseNonceCompleted()
	{
		Debug.Log ("OnPurchaseNonceCompleted");
		PurchaseNonceCompleted -= OnPurchaseNonceCompleted;
		FacebookManager.Instance.GetNonce(OnGiveCurrencyNonceRetrieved);
	}
	
	// Callback for when the item nonce has been retrieved.
	private void OnPurchaseItemNonceRetrieved(string nonce)
	{
		Debug.Log ("OnPurchaseItemNonceRetrieved():" + nonce);
		FacebookManager.Instance.PurchaseItem(facebookStoreItemToGive, false, true, null, nonce, "Processing Supply Drop...");
		FireEventPurchaseNonceRetrieved();
		LoadingDialog.Instance.Hide();
	}
	
	// Returns an appropriate string based on the currency amount to give.
	public string CurrencyString
	{
		get
		{
			if (currencyType == CurrencyType.Coins)
			{
				return Localization.instance.Get("Generic.Coins").ToLowerInvariant();
			}
			else
			{
				if (currencyAmount > 1)
				{
					return Localization.instance.Get("Generic.Grubs").ToLowerInvariant();
				}
				return Localization.instance.Get("Generic.Grub").ToLowerInvariant();
			}
		}	
	}
}
