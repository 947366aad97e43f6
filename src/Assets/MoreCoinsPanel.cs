/*
 * Runs the in-game store panel that grants coins and grub for free social-page likes, video ads
 * and paid purchases across several billing back ends: the Amazon, Nook/Fortumo and default
 * GoogleIAB paths, chosen by GameState flags. OnEnable subscribes to the active store's events and
 * starts its product query, and OnDisable unsubscribes them, so handlers never pile up across
 * visits. The canMakePayments, isProductListReceived and isPurchaseProcessing flags gate every
 * paid purchase, and EnablePurchaseProcessing is the one place that clears the processing state
 * and currentProductID. Each success path, whether a store callback, a restored inventory entry or
 * a polled Fortumo result, ends in GetProduct, which credits GameState, saves and refreshes the
 * labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MoreCoinsPanel : MonoBehaviour
{
	public SpriteText CoinText;					// Reference to SpriteText object in scene
	public SpriteText GrubText;
	public GameObject PurchaseProcessingGameObject;
	public GameObject BackButtonGameObject;
	public GameObject StoreButtonGameObject;
	public GameObject[] ItemGameObjects;
	public UIScrollList ScrollList;
	public GameObject FreeCoinsTitleObject;
	IUIListObject FreeCoinsText;
	public AudioClip SndBuy;
	public AudioClip SndGrubBuy;
	public UIListItemContainer CoinsScrollToItem;

	/// <summary>
	/// Stays false until the first OnDisable, so the first OnEnable does only one-time setup and
	/// every later enable does the full store refresh.
	/// </summary>
	bool isInitialized = false;
	bool canMakePayments = false;
	bool isProductListReceived = false;
	/// <summary>
	/// When true, further paid taps are ignored. It is set and cleared only through
	/// EnablePurchaseProcessing, which also moves the overlay.
	/// </summary>
	bool isPurchaseProcessing = false;
	/// <summary>
	/// Set by purchaseFailed and reset before each GoogleIAB purchase. purchaseSuccessful checks
	/// this pair to decide whether to deliver or just close the overlay.
	/// </summary>
	bool purchaseError = false;
	string purchaseErrorItemID = "";
	/// <summary>
	/// Becomes true only after a GoogleIAB inventory query succeeds. It blocks repeat queries and
	/// is required before GetProduct consumes a GoogleIAB product.
	/// </summary>
	bool queriedInventory = false;

	private AndroidJavaClass cls_Playmob = null;
	/// <summary>
	/// Static so other screens can set it before bringing this panel in. OnEnable scrolls to
	/// CoinsScrollToItem when it is set, and OnDisable clears it.
	/// </summary>
	public static bool IsScrollingToCoins = false;

	private static string ANDROID_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	/// <summary>
	/// Seventeen entries: index 0 and 1 are the two free like items, indexes 2 to 15 are coin
	/// packs, grub packs and the two cloners, and index 16 is the rib item.
	/// </summary>
	public static string[] ProductIDs = new string[] {
		"LikeSurvivalRun",
		"LikeF84Games",
		"com.f84games.survivalrun.newcoinpack0",
		"com.f84games.survivalrun.newcoinpack1",
		"com.f84games.survivalrun.newcoinpack2",
		"com.f84games.survivalrun.newcoinpack3",
		"com.f84games.survivalrun.newcoinpack4",
		"com.f84games.survivalrun.newcoinpack5",
		"com.f84games.survivalrun.grubpack0",
		"com.f84games.survivalrun.grubpack1",
		"com.f84games.survivalrun.grubpack2",
		"com.f84games.survivalrun.grubpack3",
		"com.f84games.survivalrun.grubpack4",
		"com.f84games.survivalrun.grubpack5",
		"com.f84games.survivalrun.cloner0",
		"com.f84games.survivalrun.cloner1",
		"com.f84games.survivalrun.rib3"
	};

	private GameObject _amazonManager;
	/// <summary>
	/// Holds the product being bought so failure handlers can still deliver it. Any call to
	/// EnablePurchaseProcessing clears it to "".
	/// </summary>
	private string currentProductID;

	/// <summary>
	/// Set through updateSaleInfo. When a delivered item's ProductID equals currentSaleID and
	/// saleAmount is above zero, GetProduct grants saleAmount instead of the item's Amount.
	/// </summary>
	public string currentSaleID = "";
	public int saleAmount = 0;

	public MoreCoinsItem coinCounterfeiter;
	public MoreCoinsItem premiumCounterfeiter;
	public MoreCoinsItem ribItem;

	public delegate void MoreCoinsEventHandler(MoreCoinsItem item);

	/// <summary>
	/// Static events, so listeners hear about removals and ownership changes from any panel
	/// instance.
	/// </summary>
	public static event MoreCoinsEventHandler itemRemovedFromList;
	public static event MoreCoinsEventHandler itemMarkedAsOwned;

	/// <summary>
	/// The null check makes firing with no subscribers a no-op. FireEventItemMarkedAsOwned below
	/// follows the same pattern.
	/// </summary>
	public static void FireEventItemRemovedFromList(MoreCoinsItem item)
	{
		if(itemRemovedFromList != null)
		{
			itemRemovedFromList(item);
		}
	}

	public static void FireEventItemMarkedAsOwned(MoreCoinsItem item)
	{
		if(itemMarkedAsOwned != null)
		{
			itemMarkedAsOwned(item);
		}
	}

	/// <summary>
	/// Refreshes labels, session stats, the store query, scroll position and owned-item state. It
	/// then subscribes to the active store's callbacks, which OnDisable removes again.
	/// </summary>
	private void OnEnable()
	{
		if(isInitialized)
		{
			Debug.Log("MoreCoins::OnEnable");

			OnCoinsUpdated();
			OnGrubsUpdated();
			
			SessionStats.Instance.OnCoinStoreEnter();
			SessionStats.Instance.UpdateGameFlow(this.name);

			// Cleared before each store query, so paid taps fall through to the error note until
			// the product list arrives again.
			isProductListReceived = false;

			if(GameState.AMAZON)
			{
				retrieveAmazonItemList();
			}
			else if(!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
			{
				// Both flags are reset so that, when billing is already supported, initGoogleIAB
				// goes on to query the inventory again.
				isProductListReceived = false;
				queriedInventory = false;
				initGoogleIAB();
			}

			// Clears any overlay left over from an earlier visit, and also empties
			// currentProductID.
			EnablePurchaseProcessing(false);

			RemoveUsedFreeCoinsElementsFromScrollList();

			if(!GameState.ANDROID_FORTUMO_BILLING)
			{
				RemoveFortumoOnlyElementsFromScrollList();
			}

			// ScrollToItem with 0f jumps straight to the coin section. Otherwise the list returns
			// to its top.
			if(IsScrollingToCoins)
			{
				ScrollList.ScrollToItem(CoinsScrollToItem, 0f);
			}
			else
			{
				ScrollList.ScrollListTo(0f);
			}

			updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
			updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
			updateCounterfeitItem(ribItem, GameState.Instance.HasRib);

            // Forces a full garbage collection after the list rebuild, while the player is in a
            // menu.
            GC.Collect();
		}
		else
		{
			if(GameState.AMAZON)
			{
				// cannot use more than one script on an object and have it work
				// so we'll create an extra game object and add AmazonIAPManager we can use
				if(!_amazonManager)
				{
					_amazonManager = new GameObject( "AmazonIAPManager" );
					_amazonManager.transform.parent = null;
					_amazonManager.AddComponent<AmazonIAPManager>();
				}
			}
			else if(GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
			{
				// On the first enable under Nook or Fortumo, items lacking the platform's service
				// ID or secret are dropped before the list is first shown.
				RemoveInvalidFortumoItemsFromScrollList();
			}
		}

		// The handlers added here are removed in OnDisable under the same platform conditions.
		if(GameState.AMAZON)
		{
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
		}
		else if(GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
		{
			if(GameState.ANDROID_FORTUMO_BILLING)
			{
				Debug.Log("Enabling payment broadcast for Fortumo");
				FortumoPay.Fortumo.EnablePaymentBroadcast("com.f84games.permissions.PAYMENT_INFO_BROADCAST_PERMISSION");
			}

			// Nook and Fortumo have no product query here, so the paid-purchase gates are opened
			// directly.
			canMakePayments = true;
			isProductListReceived = true;
			isPurchaseProcessing = false;
			RemoveInvalidFortumoItemsFromScrollList();

			FortumoPay.Fortumo.SetLoggingEnabled(false);
		}
		else if(!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
		{
			GoogleIABManager.billingSupportedEvent += billingSupport;
	        GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
	        GoogleIABManager.purchaseSucceededEvent += purchaseSuccessful;
	        GoogleIABManager.purchaseFailedEvent += purchaseFailed;
	        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
	        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailed;
	        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceeded;
	        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailed;
		}

		// Keeps the coin and grub labels in sync whenever a MoreCoinsItem raises its update
		// events.
		MoreCoinsItem.CoinsUpdated += OnCoinsUpdated;
		MoreCoinsItem.GrubsUpdated += OnGrubsUpdated;

		ScrollList.repositionOnEnable = false;
		Debug.Log("OnEnable");
	}

	/// <summary>
	/// Session leave is logged only if OnEnable ran its full path. Setting isInitialized here makes
	/// the next OnEnable take that path.
	/// </summary>
	private void OnDisable()
	{
		if(isInitialized)
		{
			SessionStats.Instance.OnCoinStoreLeave();
		}

		isInitialized = true;
IsScrollingToCoins=false;
		if(GameState.AMAZON)
		{
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
		}
		else if(!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
		{
			GoogleIABManager.billingSupportedEvent -= billingSupport;
	        GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
	        GoogleIABManager.purchaseSucceededEvent -= purchaseSuccessful;
	        GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
	        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceeded;
	        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailed;
	        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceeded;
	        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailed;
		}

		MoreCoinsItem.CoinsUpdated -= OnCoinsUpdated;
		MoreCoinsItem.GrubsUpdated -= OnGrubsUpdated;
	}
	
	private void Start()
	{
		// Stores each item's index in the button's data and routes every tap to OnInput.
		for(int i = 0; i < ItemGameObjects.Length; i++)
		{
			UIActionBtn button = ItemGameObjects[i].GetComponent<UIActionBtn>();
			button.data = i;

			button.AddInputDelegate(OnInput);
		}

		OnCoinsUpdated();
		OnGrubsUpdated();
	}

	private void OnInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			int num = (int)((IEZDragDrop)ptr.targetObj).Data;

			// The MoreCoinsItem sits on the button's parent object, not on the button itself.
			MoreCoinsItem itemScript = ptr.targetObj.gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();
			
			Debug.Log("INPUT FROM: " + itemScript.ProductID);
			Debug.Log("CAN MAKE PAYMENTS: " + (canMakePayments ? "YES" : "NO"));
			Debug.Log("PRODUCT LIST RECEIVED " + (isProductListReceived ? "YES" : "NO"));

			requestToBuyItem(itemScript);
		}
	}

	/// <summary>
	/// Free items (the two likes and the video ad) skip the payment gates. Paid items need billing
	/// support, a received product list and no purchase in progress.
	/// </summary>
	public void requestToBuyItem(MoreCoinsItem moreCoinsScript)
	{
		if(moreCoinsScript.Type == MoreCoinsItem.PurchaseType.LikeSurvivalRun)	// Like Facebook page for coins
		{
			GameState.Instance.IsLikedOnFacebook = true;

			// Each like grants a fixed 500 coins to both Coins and TotalCoins, and the save is
			// written before the external page opens.
			int amt = 500;
			GameState.Instance.Coins += amt;
			GameState.Instance.TotalCoins += amt;

			OnCoinsUpdated();

			GameState.Instance.WriteSaveDataToMemCard();

			// Tries the social app's profile URL first, and falls back to a web page when the app
			// cannot handle it.
			if(F84Utilities.CanOpenURL("fb://profile/100000000000001"))
			{
				Application.OpenURL("fb://profile/100000000000001");
			}
			else
			{
				Application.OpenURL("http://game-page.example/");
			}
			
			RemoveUsedFreeCoinsElementsFromScrollList();
		}
		else if(moreCoinsScript.Type == MoreCoinsItem.PurchaseType.LikeF84Games)	// Like the studio's page
		{
			GameState.Instance.LikedF84GamesOnFacebook = true;

			int amt = 500;
			GameState.Instance.Coins += amt;
			GameState.Instance.TotalCoins += amt;

			OnCoinsUpdated();
			
			GameState.Instance.WriteSaveDataToMemCard();

			if(F84Utilities.CanOpenURL("fb://profile/100000000000002"))
			{
				Application.OpenURL("fb://profile/100000000000002");
			}
			else
			{
				Application.OpenURL("http://studio-page.example/");
			}
			
			RemoveUsedFreeCoinsElementsFromScrollList();
		}
		else if(moreCoinsScript.Type == MoreCoinsItem.PurchaseType.VungleVideoGrubs)
		{
			// Plays a rewarded ad only while rewards remain. Otherwise it shows the max-videos
			// note.
			if(VungleManager.instance.hasAvailableRewards()) {
				VungleManager.instance.playModalAd(VungleManager.RewardType.Grub);
			} else {
				GameState.Instance.DisplayInGameNotification(GameState.GameNotification.MaxVideosWatchedNote);
			}
		}
		else if(canMakePayments && isProductListReceived && !isPurchaseProcessing)
		{
			// This must run before currentProductID is assigned, because EnablePurchaseProcessing
			// clears currentProductID.
			EnablePurchaseProcessing(true);

			currentProductID = moreCoinsScript.ProductID;

			if(GameState.AMAZON)
			{
				Debug.Log("Calling AmazonIAP.initPurchaseRequest : "+moreCoinsScript.ProductID);
				AmazonIAP.initiatePurchaseRequest(moreCoinsScript.ProductID);
			}
			else if(GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
			{
				PurchaseFortumoProduct(moreCoinsScript);
			}
			else if(!GameState.NOOK && !GameState.OUYA && !GameState.ANDROID_FORTUMO_BILLING)
			{
				purchaseError = false;
				purchaseErrorItemID = "";

				GoogleIAB.purchaseProduct(moreCoinsScript.ProductID);
			}
		}
		else if(!canMakePayments || !isProductListReceived)
		{
			// Reached only when a gate is closed. A tap during a running purchase (both gates
			// open, processing true) matches no branch and is silently ignored.
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
		}
	}

	/// <summary>
	/// String-based variant for callers outside the list. It has no Fortumo branch, so any platform
	/// other than Amazon goes to GoogleIAB.
	/// </summary>
	public void requestToBuyItem(string productID)
	{
		Debug.Log("Received request for product: "+productID);
		currentProductID = productID;

		if(canMakePayments && isProductListReceived && !isPurchaseProcessing)
		{
			EnablePurchaseProcessing(true);
			// Reassigned because EnablePurchaseProcessing(true) on the line above just cleared the
			// value set earlier.
			currentProductID = productID;

			if(GameState.AMAZON)
			{
				Debug.Log("Calling AmazonIAP.initPurchaseRequest : "+productID);
				AmazonIAP.initiatePurchaseRequest(productID);
			}
			else
			{
				purchaseError = false;
				purchaseErrorItemID = "";

				GoogleIAB.purchaseProduct(productID);
			}
		}
		else if(!canMakePayments || !isProductListReceived)
		{
			// Can't make payments!
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
			Debug.Log(canMakePayments + " : " + isProductListReceived);
		}
	}

	private void OnCoinsUpdated()
	{
		// "n0" formats with group separators and no decimals, so 12345 shows as "12,345" under an
		// en-US culture.
		CoinText.Text = (GameState.Instance.Coins).ToString("n0");	// Update the text object with the latest coins amount
	}

	private void OnGrubsUpdated()
	{
		GrubText.Text = GameState.Instance.GrubCount.ToString();
	}

	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}

	private void OnStorePressed()
	{
		UIPanelManager.instance.BringIn("StorePanel");
	}

	/// <summary>
	/// On regaining focus, retries store setup if billing is still unavailable. Any platform other
	/// than Amazon and Nook goes through initGoogleIAB.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if(!focus)
		{
			return;
		}

		if(!canMakePayments)
		{
			if(GameState.AMAZON)
			{
				retrieveAmazonItemList();
			}
			else if(!GameState.NOOK)
			{
				initGoogleIAB();
			}
		}

		// Fortumo payments finish outside the app, so the overlay is cleared on return. A Billed
		// result still arrives later through Update.
		if(GameState.ANDROID_FORTUMO_BILLING)
		{
			EnablePurchaseProcessing(false);
		}
	}

	/// <summary>
	/// Same recovery as OnApplicationFocus, but it runs when the app resumes from pause.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			return;
		}

		if(!canMakePayments)
		{
			if(GameState.AMAZON)
			{
				retrieveAmazonItemList();
			}
			else if(!GameState.NOOK)
			{
				initGoogleIAB();
			}
		}

		if(GameState.ANDROID_FORTUMO_BILLING)
		{
			EnablePurchaseProcessing(false);
		}
	}

	/// <summary>
	/// Only the default GoogleIAB path binds a service, so only that path unbinds on quit.
	/// </summary>
	private void OnApplicationQuit()
	{
		if(GameState.AMAZON || GameState.NOOK || GameState.OUYA || GameState.ANDROID_FORTUMO_BILLING)
		{
			return;
		}

		GoogleIAB.unbindService();
	}
	
	/// <summary>
	/// Runs at most once per session until queriedInventory is reset by OnEnable or a failed query.
	/// The result arrives in queryInventorySucceeded or queryInventoryFailed.
	/// </summary>
	private void retrieveGoogleInventory()
	{
		if(!queriedInventory)
		{
		    Debug.Log("Querying inventory");
			// Fifteen SKUs: the coin, grub and cloner products plus rib3, without the two free
			// like entries.
			string[] skus = {
			    			"com.f84games.survivalrun.newcoinpack0", "com.f84games.survivalrun.newcoinpack1", "com.f84games.survivalrun.newcoinpack2", 
			    			"com.f84games.survivalrun.newcoinpack3", "com.f84games.survivalrun.newcoinpack4", "com.f84games.survivalrun.newcoinpack5", 
			    			"com.f84games.survivalrun.grubpack0", "com.f84games.survivalrun.grubpack1", "com.f84games.survivalrun.grubpack2", 
			    			"com.f84games.survivalrun.grubpack3", "com.f84games.survivalrun.grubpack4", "com.f84games.survivalrun.grubpack5", 
			    			"com.f84games.survivalrun.cloner0", "com.f84games.survivalrun.cloner1", "com.f84games.survivalrun.rib3"};

			GoogleIAB.queryInventory( skus );
		}
	}
	
	/// <summary>
	/// Two stages. First init with the key, after which billingSupport sets canMakePayments and
	/// queries the inventory. Once billing is known to be supported, it only retries the inventory
	/// query while no product list has arrived.
	/// </summary>
	private void initGoogleIAB()
	{
		if(!canMakePayments)
		{
			GoogleIAB.init( ANDROID_PUBLIC_KEY );
			GoogleIAB.setAutoVerifySignatures(true);	// Security against modified APKs. Not required to implement encryption
		}
		else if(!isProductListReceived)
		{
			Debug.Log("Trying to retrieve inventory from initGoogleIAB()");
			retrieveGoogleInventory();
		}
	}
	
	/// <summary>
	/// GoogleIAB callback once billing is confirmed. It opens the payment gate and moves on to the
	/// inventory query.
	/// </summary>
	private void billingSupport()
	{
		Debug.Log("Billing is supported");

		canMakePayments = true;

		retrieveGoogleInventory();
	}
	
	/// <summary>
	/// Closes both gates, so paid taps show the IAP error note until a later init succeeds.
	/// </summary>
	public void billingNotSupported( string msg )
	{
		Debug.Log("Billing not supported");

		canMakePayments = false;
		isProductListReceived = false;
	}
	
	/// <summary>
	/// Marks the product list as received. It then walks owned purchases to clean up refunds and
	/// deliver anything still unconsumed.
	/// </summary>
	private void queryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		queriedInventory = true;
		isProductListReceived = true;
		
		Debug.Log("Found " + purchases.Count + " purchases in inventory");
		for(int i = 0; i < purchases.Count; i++)
		{
			// Refunded or canceled purchases are consumed, so they no longer show as owned in
			// later queries.
			if(purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Refunded || purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Canceled)
			{
				GoogleIAB.consumeProduct(purchases[i].productId);
			}

			// Purchased items still in the inventory were never consumed, so they are delivered
			// now. GetProduct consumes them unless they are non-consumable.
			if(purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				GetProduct(purchases[i].productId);
			}
		}
	}
	
	private void queryInventoryFailed( string msg )
	{
		Debug.Log("Failed to query inventory: " + msg);
		queriedInventory = false;
		isProductListReceived = false;
	}
	
	/// <summary>
	/// Delivers the bought SKU unless purchaseError is set and the SKU equals purchaseErrorItemID,
	/// in which case only the overlay is cleared.
	/// </summary>
	private void purchaseSuccessful( GooglePurchase purchase )
	{
		string sku = purchase.productId;

		// Example: after a failure recorded for another item, a successful SKU differs from
		// purchaseErrorItemID and is still delivered.
		if(!purchaseError || (purchaseError && sku != purchaseErrorItemID))
		{
			GetProduct(sku);
		}
		else
		{
			EnablePurchaseProcessing(false);
		}
	}

	private void purchaseFailed( string error )
	{
		Debug.Log("Purchase failed : "+error);

		purchaseError = true;
		purchaseErrorItemID = error;

		// Some stores return, in error mode, that the item has already been bought
		// So if this occurs but it has been bought, give the product
		if(error == "Unable to buy item (response: 7:Item Already Owned)")
		{
			// currentProductID is still set here because EnablePurchaseProcessing, which clears
			// it, runs only afterwards.
			GetProduct(currentProductID);
		}

		EnablePurchaseProcessing(false);
	}
	
	/// <summary>
	/// Both consume callbacks are subscribed in OnEnable but take no action.
	/// </summary>
	private void consumePurchaseSucceeded( GooglePurchase purchase )
	{
	}

	private void consumePurchaseFailed( string error )
	{
	}

	/// <summary>
	/// Amazon product query over fourteen SKUs. The result arrives in itemDataRequestFinishedEvent
	/// or itemDataRequestFailedEvent.
	/// </summary>
	private void retrieveAmazonItemList()
	{
		AmazonIAP.initiateItemDataRequest( new string[]{
			"com.f84games.survivalrun.newcoinpack0",
			"com.f84games.survivalrun.newcoinpack1",
			"com.f84games.survivalrun.newcoinpack2",
			"com.f84games.survivalrun.newcoinpack3",
			"com.f84games.survivalrun.newcoinpack4",
			"com.f84games.survivalrun.newcoinpack5",
			"com.f84games.survivalrun.grubpack0",
			"com.f84games.survivalrun.grubpack1",
			"com.f84games.survivalrun.grubpack2",
			"com.f84games.survivalrun.grubpack3",
			"com.f84games.survivalrun.grubpack4",
			"com.f84games.survivalrun.grubpack5",
			"com.f84games.survivalrun.cloner0",
			"com.f84games.survivalrun.cloner1"
		} );
	}

	private void itemDataRequestFailedEvent()
	{
		Debug.Log("itemDataRequestFailedEvent");
		isProductListReceived = false;

		EnablePurchaseProcessing(false);
	}
	
	/// <summary>
	/// The payment gates open only if at least one item is available. With zero available items
	/// both flags are left as they were.
	/// </summary>
	private void itemDataRequestFinishedEvent( List<string> unavailableSkus, List<AmazonItem> availableItems )
	{		
		Debug.Log( "itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count );

		if(availableItems.Count > 0)
		{
			isProductListReceived = true;
			canMakePayments = true;
		}
	}

	/// <summary>
	/// Any Amazon failure clears the overlay and shows the fail note, except the already-entitled
	/// case below.
	/// </summary>
	private void purchaseFailedEvent( string reason )
	{
		Debug.Log( "purchaseFailedEvent: " + reason );

		if(reason == "Already Entitled")
		{
			// An "Already Entitled" reply for a cloner the save does not yet record is delivered
			// instead. GetProduct then clears the overlay, so the early return skips the failure
			// note.
			if((currentProductID == "com.f84games.survivalrun.cloner0" && !GameState.Instance.CoinCounterfeit) || (currentProductID == "com.f84games.survivalrun.cloner1" && !GameState.Instance.PremiumCounterfeit))
			{
				Debug.Log ("Attempting to get entitled product: "+currentProductID);
				GetProduct(currentProductID);
				return;
			}
		}

		EnablePurchaseProcessing(false);

		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseFailNote);
	}
	
	/// <summary>
	/// Amazon success hands the receipt SKU to GetProduct, which credits the item and clears the
	/// overlay.
	/// </summary>
	private void purchaseSuccessfulEvent( AmazonReceipt receipt )
	{
		Debug.Log( "purchaseSuccessfulEvent: " + receipt );
		GetProduct(receipt.sku);
	}

	private void purchaseUpdatesRequestFailedEvent()
	{
		Debug.Log( "purchaseUpdatesRequestFailedEvent" );
		EnablePurchaseProcessing(false);
	}
	
	/// <summary>
	/// Restores only the two cloners from receipts, skipping any already recorded. Revoked SKUs are
	/// logged but not acted on.
	/// </summary>
	private void purchaseUpdatesRequestSuccessfulEvent( List<string> revokedSkus, List<AmazonReceipt> receipts )
	{
		Debug.Log( "purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count );

		foreach(AmazonReceipt r in receipts)
		{
			Debug.Log ("Attempting to get entitled product: "+r.sku);

			if(r.sku == "com.f84games.survivalrun.cloner0" && !GameState.Instance.CoinCounterfeit)
			{
				GameState.Instance.CoinCounterfeit = true;
				updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
			}

			if(r.sku == "com.f84games.survivalrun.cloner1" && !GameState.Instance.PremiumCounterfeit)
			{
				GameState.Instance.PremiumCounterfeit = true;
				updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
			}
		}

		EnablePurchaseProcessing(false);
	}
	
	private void onSdkAvailableEvent( bool isTestMode )
	{
		Debug.Log( "onSdkAvailableEvent. isTestMode: " + isTestMode );
	}
	
	private void onGetUserIdResponseEvent( string userId )
	{		
		Debug.Log( "onGetUserIdResponseEvent: " + userId );
	}

	/// <summary>
	/// Picks the service ID and secret for the current platform, and the request is sent only when
	/// both are non-empty. The result is collected later by polling in Update.
	/// </summary>
	private void PurchaseFortumoProduct(MoreCoinsItem moreCoinsScript)
	{
		string serviceId = "";
		string inAppSecret = "";

		if(GameState.NOOK)
		{
			serviceId = moreCoinsScript.NookServiceID;
			inAppSecret = moreCoinsScript.NookInAppSecret;
		}
		else if(GameState.ANDROID_FORTUMO_BILLING)
		{
			serviceId = moreCoinsScript.FortumoServiceID;
			inAppSecret = moreCoinsScript.FortumoInAppSecret;
		}

		// With an empty ID or secret no request is made, and the overlay is cleared at once with
		// the IAP error note.
		if(serviceId != "" && inAppSecret != "")
		{
			FortumoPay.PaymentRequest paymentRequest = new FortumoPay.PaymentRequest();
			paymentRequest.serviceId = serviceId;
			paymentRequest.appSecret = inAppSecret;
			if(moreCoinsScript.currencyType == MoreCoinsItem.CurrencyType.Coins)
			{
				paymentRequest.iconAndroidResourceId = 2130837505;
			}
			else if(moreCoinsScript.currencyType == MoreCoinsItem.CurrencyType.Grubs)
			{
				paymentRequest.iconAndroidResourceId = 2130837506;
			}

			// The two cloners are sent as named non-consumable payments. Every other product is
			// consumable.
			if(moreCoinsScript.ProductID == "com.f84games.survivalrun.cloner0")
			{
				paymentRequest.productName = "COIN CLONER";
				paymentRequest.consumable = false;
			}
			else if(moreCoinsScript.ProductID == "com.f84games.survivalrun.cloner1")
			{
				paymentRequest.productName = "GRUB CLONER";
				paymentRequest.consumable = false;
			}
			else
			{
				paymentRequest.consumable = true;
			}

			FortumoPay.Fortumo.MakePayment(paymentRequest);
		}
		else
		{
			EnablePurchaseProcessing(false);
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
		}
	}

	/// <summary>
	/// Asks Fortumo whether either cloner was billed and records it, skipping cloners the save
	/// already marks as owned.
	/// </summary>
	private void CheckForManagedFortumoProducts()
	{
		// Coin Counterfeiter
		if(!GameState.Instance.CoinCounterfeit)
		{
			if((GameState.NOOK && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("YOUR_NOOK_SERVICE_ID_C0", "YOUR_NOOK_IN_APP_SECRET_C0", "Coin Cloner") == FortumoPay.MessageStatus.Billed) || (GameState.ANDROID_FORTUMO_BILLING && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("YOUR_FORTUMO_SERVICE_ID_C0", "YOUR_FORTUMO_IN_APP_SECRET_C0", "Coin Cloner") == FortumoPay.MessageStatus.Billed))
			{
				GameState.Instance.CoinCounterfeit = true;
				updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);
			}
		}

		if(!GameState.Instance.PremiumCounterfeit)
		{
			// Premium Counterfeiter
			if((GameState.NOOK && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("YOUR_NOOK_SERVICE_ID_C1", "YOUR_NOOK_IN_APP_SECRET_C1", "Grub Cloner") == FortumoPay.MessageStatus.Billed) || (GameState.ANDROID_FORTUMO_BILLING && FortumoPay.Fortumo.GetNonConsumablePaymentStatus("YOUR_FORTUMO_SERVICE_ID_C1", "YOUR_FORTUMO_IN_APP_SECRET_C1", "Grub Cloner") == FortumoPay.MessageStatus.Billed))
			{
				GameState.Instance.PremiumCounterfeit = true;
				updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);
			}
		}
	}

	/// <summary>
	/// Each frame under Nook or Fortumo, polls for a payment broadcast. A positive ID means a
	/// result is waiting and is queried asynchronously.
	/// </summary>
	void Update()
	{
		if(GameState.NOOK || GameState.ANDROID_FORTUMO_BILLING)
		{
			long broadcastMessageId = FortumoPay.Fortumo.PullBroadcastMessageId();
			if(broadcastMessageId > 0)
			{
				// Billed results are credited. Pending keeps the overlay up. Failed and NotSent
				// clear it, and only Failed shows the error note.
				FortumoPay.Fortumo.QueryPaymentResponse(broadcastMessageId, delegate(FortumoPay.PaymentResponse response)
				{
					Debug.Log("Received response with status of: " + response.billingStatus);
					switch(response.billingStatus)
					{
					case FortumoPay.MessageStatus.Billed:
						GetFortumoProduct(response);
						break;
						
					case FortumoPay.MessageStatus.Pending:
						// Purchase pending
						break;
						
					case FortumoPay.MessageStatus.Failed:
						// Purchase failed
						EnablePurchaseProcessing(false);

						GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
						break;
						
					case FortumoPay.MessageStatus.NotSent:
						// Message is never sent
						EnablePurchaseProcessing(false);
						break;
					}
				});
			}
		}
	}

	/// <summary>
	/// The two pack service IDs credit the amount carried in the response. Any other service ID is
	/// matched against the items' platform service IDs and delivered through GetProduct.
	/// </summary>
	private void GetFortumoProduct(FortumoPay.PaymentResponse response)
	{
		if(response.serviceId == "YOUR_GRUB_PACK_SERVICE_ID")
		{
			// creditAmount arrives as a string, so int.Parse converts it before it is added to the
			// grub total.
			GameState.Instance.GrubCount += int.Parse(response.creditAmount);
			GameState.Instance.WriteSaveDataToMemCard();
			OnGrubsUpdated();
		}
		else if(response.serviceId == "YOUR_COIN_PACK_SERVICE_ID")
		{
			GameState.Instance.Coins += int.Parse(response.creditAmount);
			GameState.Instance.TotalCoins += int.Parse(response.creditAmount);
			GameState.Instance.WriteSaveDataToMemCard();
			OnCoinsUpdated();
		}
		else
		{
			// Every item whose platform service ID matches is delivered, so each match runs
			// GetProduct once.
			for(int i = 0; i < ItemGameObjects.Length; i++)
			{
				MoreCoinsItem itemScript = ItemGameObjects[i].gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();
				if((GameState.NOOK && itemScript.NookServiceID == response.serviceId) || (GameState.ANDROID_FORTUMO_BILLING && itemScript.FortumoServiceID == response.serviceId))
				{
					GetProduct(itemScript.ProductID);
				}
			}
		}

		// Runs after delivery in every branch, closing the overlay that PurchaseFortumoProduct
		// left open.
		EnablePurchaseProcessing(false);
	}

	/// <summary>
	/// Shows the overlay at the panel's origin or moves it to (1110, 1110), off screen. In both
	/// cases it clears currentProductID, so any handler that still needs that ID must read it
	/// before calling here.
	/// </summary>
	private void EnablePurchaseProcessing(bool isEnabled)
	{
		isPurchaseProcessing = isEnabled;

		if(isEnabled)
		{
			PurchaseProcessingGameObject.transform.localPosition = new Vector3(0f, 0f, -7f);
		}
		else
		{
			PurchaseProcessingGameObject.transform.localPosition = new Vector3(1110f, 1110f, -7f); // Slide off screen
		}
		
		currentProductID = "";
	}
	
	/// <summary>
	/// Sums the grant of every list item whose ProductID matches, applies the rib or cloner
	/// ownership, consumes consumable GoogleIAB products, then saves and refreshes.
	/// </summary>
	private void GetProduct(string productIdentifier)
	{
		Debug.Log ("GET PRODUCT: "+productIdentifier);

		int coinAmt = 0;
		int grubAmt = 0;
		bool consume = true;

		// An ID that matches no item adds nothing, but the save, TotalIAPs count and session stat
		// below still run.
		for(int i = 0; i < ItemGameObjects.Length; i++)
		{
			MoreCoinsItem itemScript = ItemGameObjects[i].gameObject.transform.parent.gameObject.GetComponent<MoreCoinsItem>();
			if(itemScript.ProductID == productIdentifier)
			{
				if(itemScript.Type == MoreCoinsItem.PurchaseType.Rib)
				{
					// The rib goes into gear slot 0 if that slot holds the default gear. Otherwise
					// it goes into slot 1.
					if(GameState.Instance.GetGearAtIndex(0) == StoreItem.Gear.DefaultGear)
					{
						GameState.Instance.SetGearAtIndex(0, StoreItem.Gear.Rib);
					}
					else
					{
						GameState.Instance.SetGearAtIndex(1, StoreItem.Gear.Rib);
					}

					StoreItem.FireEventItemChanged();
					consume = false;
					GameState.Instance.SetBool(GameState.SaveKey.GearRib, true);
					updateCounterfeitItem(ribItem, GameState.Instance.GetBool(GameState.SaveKey.GearRib));
				}
				else if(itemScript.currencyType == MoreCoinsItem.CurrencyType.Coins)
				{
					AudioMgr.Instance.PlayAtVolume(SndBuy, 1f);

					if(itemScript.Type == MoreCoinsItem.PurchaseType.Cloner0)
					{
						GameState.Instance.CoinCounterfeit = true;
						updateCounterfeitItem(coinCounterfeiter, GameState.Instance.CoinCounterfeit);

						consume = false;
					}

					// Example: an item with Amount 1000 on sale with saleAmount 1500 grants 1500
					// coins to both Coins and TotalCoins.
					if(itemScript.ProductID == currentSaleID && saleAmount > 0)
					{
						coinAmt += saleAmount;
					}
					else
					{
						coinAmt += itemScript.Amount;
					}
				}
				else
				{
					AudioMgr.Instance.PlayAtVolume(SndGrubBuy, 1f);

					if(itemScript.Type == MoreCoinsItem.PurchaseType.Cloner1)
					{
						GameState.Instance.PremiumCounterfeit = true;
						updateCounterfeitItem(premiumCounterfeiter, GameState.Instance.PremiumCounterfeit);

						consume = false;
					}

					if(itemScript.ProductID == currentSaleID && saleAmount > 0)
					{
						grubAmt += saleAmount;
					}
					else
					{
						grubAmt += itemScript.Amount;
					}
				}
			}
		}

		// Rib and cloners set consume to false. Amazon and sessions without a successful inventory
		// query never reach consumeProduct.
		if(consume && !GameState.AMAZON && queriedInventory)
		{
			GoogleIAB.consumeProduct(productIdentifier);
		}
		
		GameState.Instance.Coins += coinAmt;
		GameState.Instance.TotalCoins += coinAmt;
		GameState.Instance.GrubCount += grubAmt;
		
		GameState.Instance.WriteSaveDataToMemCard();
		
		OnCoinsUpdated();
		OnGrubsUpdated();

		// Counted once per GetProduct call, whatever the number of matching items.
		GameState.Instance.TotalIAPs++;
		SessionStats.Instance.OnCoinStorePurchase(productIdentifier);

		EnablePurchaseProcessing(false);

		if(GameState.AMAZON)
		{
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPPurchaseSuccessNote);
		}
	}

	/// <summary>
	/// Removes each like item already used and the rib item once it is not buyable. The i--
	/// rechecks the index that now holds the next item after a removal.
	/// </summary>
	public void RemoveUsedFreeCoinsElementsFromScrollList()
	{
		for(int i = 0; i < ScrollList.sceneItems.Length; i++)
		{
			IUIListObject item = ScrollList.GetItem(i);
			if(item != null)
			{
				MoreCoinsItem itemScript = ((IUIObject)item).gameObject.GetComponent<MoreCoinsItem>();
				if(itemScript)
				{
					if(itemScript.ProductID == MoreCoinsItem.ProductIDs[0] && GameState.Instance.IsLikedOnFacebook) // Sure coins thing
					{
						ScrollList.RemoveItem(i, false);

						FireEventItemRemovedFromList(itemScript);

						// Example: list [title, likeA, likeB] with both liked. likeA at index 1 is
						// removed, i returns to 1, and likeB, now at index 1, is removed too.
						i--;
					}
					else if((itemScript.ProductID == MoreCoinsItem.ProductIDs[1] && GameState.Instance.LikedF84GamesOnFacebook)	 || (itemScript.ProductID == MoreCoinsItem.ProductIDs[16] && !GameState.Instance.IsRibBuyable)) // Studio page thing or Rib thing
					{
						ScrollList.RemoveItem(i, false);

						FireEventItemRemovedFromList(itemScript);

						i--;
					}
				}
			}
		}

		// The free-coins title goes only after both like items are used. The loop stops at the
		// first match.
		if(GameState.Instance.IsLikedOnFacebook && GameState.Instance.LikedF84GamesOnFacebook)
		{
			for(int i = 0; i < ScrollList.sceneItems.Length; i++)
			{
				IUIListObject item = ScrollList.GetItem(i);
				if(item != null && ((IUIObject)item).gameObject == FreeCoinsTitleObject)
				{
					ScrollList.RemoveItem(i, false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Under Nook or Fortumo billing, drops every item other than the two like entries that lacks
	/// the platform's service ID or secret. i-- keeps the scan on the shifted index.
	/// </summary>
	public void RemoveInvalidFortumoItemsFromScrollList()
	{
		for(int i = 0; i < ScrollList.sceneItems.Length; i++)
		{
			IUIListObject item = ScrollList.GetItem(i);
			if(item != null)
			{
				MoreCoinsItem itemScript = ((IUIObject)item).gameObject.GetComponent<MoreCoinsItem>();
				if(itemScript)
				{
					if(GameState.NOOK)
					{
						if(itemScript.ProductID != MoreCoinsItem.ProductIDs[0] && itemScript.ProductID != MoreCoinsItem.ProductIDs[1])
						{
							if(itemScript.NookServiceID == "" || itemScript.NookInAppSecret == "")
							{
								ScrollList.RemoveItem(i, false);

								FireEventItemRemovedFromList(itemScript);

								i--;
							}
						}
					}
					else if(GameState.ANDROID_FORTUMO_BILLING && itemScript.ProductID != MoreCoinsItem.ProductIDs[0] && itemScript.ProductID != MoreCoinsItem.ProductIDs[1])
					{
						if(itemScript.FortumoServiceID == "" || itemScript.FortumoInAppSecret == "")
						{
							ScrollList.RemoveItem(i, false);

							FireEventItemRemovedFromList(itemScript);

							i--;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Called when Fortumo billing is off. It removes items flagged FortumoCarrierBillingOnly, and
	/// i-- keeps the scan on the shifted index.
	/// </summary>
	public void RemoveFortumoOnlyElementsFromScrollList()
	{
		for(int i = 0; i < ScrollList.numItems; i++)
		{
			IUIListObject item = ScrollList.GetItem(i);
			if(item != null)
			{
				MoreCoinsItem itemScript = ((IUIObject)item).gameObject.GetComponent<MoreCoinsItem>();
				if(itemScript && itemScript.FortumoCarrierBillingOnly)
				{
					ScrollList.RemoveItem(i, false);

					FireEventItemRemovedFromList(itemScript);

					i--;
				}
			}
		}
	}

	/// <summary>
	/// For an owned item, clears the price, detaches OnInput and fires the owned event. In both
	/// cases it swaps the buy button and the bought display.
	/// </summary>
	public void updateCounterfeitItem(MoreCoinsItem item, bool counterfeiterOwned)
	{
		Debug.Log (item.ProductID + " owned: "+counterfeiterOwned);
		if(counterfeiterOwned)
		{
			item.priceDisplay.Text = "";
			UIActionBtn btn = item.gameObject.GetComponentInChildren<UIActionBtn>() as UIActionBtn;
			if(btn)
			{
				Debug.Log ("removing input delegate: "+item.ProductID);
				// Without the delegate, taps on an owned item no longer start a purchase.
				btn.RemoveInputDelegate(OnInput);
			}

			FireEventItemMarkedAsOwned(item);
		}

		displayGameObject(item.buyButton, !counterfeiterOwned);
		displayGameObject(item.boughtDisplay, counterfeiterOwned);
	}

	/// <summary>
	/// Passing a saleAmt of 0 turns the sale override off in GetProduct.
	/// </summary>
	public void updateSaleInfo(string saleID, int saleAmt)
	{
		currentSaleID = saleID;
		saleAmount = saleAmt;
	}

	/// <summary>
	/// Hides an object by pushing its local z to 1000 and shows it at -0.75, leaving x and y
	/// unchanged.
	/// </summary>
	private void displayGameObject(GameObject gObject, bool display)
	{
		Vector3 pos = gObject.transform.localPosition;
		pos.z = (display ? -0.75f : 1000f);
		gObject.transform.localPosition = pos;
	}

	/// <summary>
	/// Creates the Java class once and reuses it. Each call invokes its static _RecordPurchase, and
	/// the using blocks dispose the player and activity handles afterwards.
	/// </summary>
	private void informPlaymob()
	{
		if(cls_Playmob == null)
		{
			cls_Playmob = new AndroidJavaClass("com.f84games.android.F84Playmob");
		}

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{ 
			using( AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				cls_Playmob.CallStatic("_RecordPurchase");
			}
		}
	}
}
