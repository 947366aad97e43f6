using UnityEngine;
using System.Collections.Generic;

// This class represents a "slot" that will be utilized when spinning the supply drop. Instances of
// this slot will either hold a bunch of currency rewards or a bunch of store item rewards.
public class SupplyDropSlot : MonoBehaviour
{
	// The spinning speed of the slot
	public float spinSpeed;
	/// <summary>
	/// Items travel from centerOffset above SlotItemPosition down to centerOffset below it. With
	/// centerOffset 2 one lap is 4 units, which is 20 frames at a speed of 0.2.
	/// </summary>
	public float centerOffset = 2.0f;
	public Transform SlotItemPosition;
	private float currentSpinSpeed;
	
	// How much each lap around the tumbler will slow down the tumbler by in terms of spin speed.
	public float spinDecrement;
	
	// The minimum and maximum x values for the currently active slot item.
	private Vector3 slotItemStartPos;
	private Vector3 slotItemEndPos;
	
	// The time after the user taps to stop before the tumber will slow down.
	public float timeAfterTapUntilStop;
	/// <summary>
	/// Counts down only once currentWaitTimeBeforeSlowdown has run out. When it reaches zero, the
	/// next lap is the final one.
	/// </summary>
	private float timeUntilStop;
	
	// The scale to apply to all cloned store item thumbnails. Used to help the store item icons fit
	// well into the slot.
	public float itemScale = 1.0f;
	
	// The current active game object that's being shown in the slot.
	private GameObject currentSlotItem;
	
	// The list of all items to choose from in the supply drop slot.
	public List<GameObject> slotItemList = new List<GameObject>();
	
	public GameObject[] slotMasks;
	public Camera maskCameraReference;
	public float waitTimeBeforeSlowdown;
	
	// This property determines how long the auto-close function waits after the slots stop spinning
	// before the supply drop minigame automatically closes.
	private float timeUntilAutoClose = 2.0f;
	
	/// <summary>
	/// This also decides which clone routine Start runs and which cost formula weights each item.
	/// </summary>
	public enum SlotType
	{
		Currency,
		StoreItems,
		FacebookStoreItems	
	}
	public SlotType Type;
	
	// Whether or not the slot should be spinning.
	private bool spinning;
	
	// Whether or not the slot should stop. This is not immediate as the slot will stop at the end of its
	// lap around the tumber.
	private bool shouldStop;
	
	// Whether or not the slot is about to stop, i.e. the very last lap around the tumbler.
	private bool lastSpinIsNext;
	
	// Whether or not this is the last lap around the tumbler.
	private bool onLastSpin;
	
	// Layer to use by the mask
	public static int MaskLayerNumber = 13;

	/// <summary>
	/// Once this is below zero, each lap slows the spin and timeUntilStop starts counting.
	/// </summary>
	private float currentWaitTimeBeforeSlowdown;
	private float totalCost;
	private float totalPercentage;
	public SpriteText RewardText;
	
	// The supply drop slots.
	private SupplyDropSlot[] slotComponents;
	
	// The current amount of time remaining until the supply drop should automatically close.
	private float currentTimeUntilAutoClose;

	//Store models
	public Material[] thumbnailMaterials;
	public GameObject thumbnailBox;
	public UIScrollList StoreScrollList;

	private float currentTime;
	private float _deltaTime;
	private float lastTimeTicked;
				
	public AudioClip tickAudioClip;
	public AudioClip currencyAudioClip;
	public AudioClip gearAudioClip;

	// called when the gameobject is instantiated 
	private void Start()
	{
		// MaskLayerNumber is static, so this switches the layer for every slot. It has to happen
		// before the cloning and RefreshLayers below read it.
		if (FacebookManager.Instance != null)
		{
			SupplyDropSlot.MaskLayerNumber = 17;
		}
		
		// If the mask camera was not set in the inspector then find it manually
		if (maskCameraReference == null)
		{
			maskCameraReference = GameObject.Find("MaskCamera").camera;
		}
		
		// A StoreItems slot with a preset list keeps that list and takes the currency masking path
		// instead.
		if (Type == SupplyDropSlot.SlotType.StoreItems && slotItemList.Count == 0)
		{
			cloneRelevantStoreItems();
		}
		else if (Type == SupplyDropSlot.SlotType.FacebookStoreItems)
		{
			cloneRelevantStoreItemsFB();
		}
		else
		{
			setupMaskingForCurrency();
		}
		
		// Must follow cloning so that cloned items get the mask layer and camera.
		RefreshLayers();
		// Needs the final slotItemList, because the weights are computed per item.
		determineTotalCost();
		// This covers only the SupplyDropSlot components on this same GameObject, including this
		// one.
		slotComponents = gameObject.GetComponents<SupplyDropSlot>();
	}

	// Called when the gameobject is activated
	private void OnEnable()
	{
		// Resets the clock so that time spent disabled is not counted as the first frame's delta.
		currentTime = Time.realtimeSinceStartup;
	}
	
	// Setup all the mask cameras, etc.
	// This is only called for the currency-type SupplyDropSlot, as the items (icons) are
	// already instantiated and exist in the scene. The store items cloneRelevantStore(FB)Items
	// instantiates all the icons and we can set everything up in that method.
	private void setupMaskingForCurrency()
	{
		for(int i = 0; i < slotItemList.Count; i++)
		{
			Sprite sprite = slotItemList[i].GetComponent<Sprite>();
			sprite.SetCamera(maskCameraReference);
			slotItemList[i].layer = SupplyDropSlot.MaskLayerNumber;
		}
	}
	
	/// <summary>
	/// Public so that layers can be reapplied after MaskLayerNumber changes.
	/// </summary>
	public void RefreshLayers()
	{
		// Setup all the item object layers
		for(int i = 0; i < slotMasks.Length; i++)
		{
			slotMasks[i].layer = SupplyDropSlot.MaskLayerNumber;
		}
		
		// Setup substances layers -  this snippet fixes the issue with the item icons
		// not showing for the supply drop slot minigame
		int total = slotItemList.Count;
		for(int i = 0; i < total; i++)
		{
			Sprite iconSprite = slotItemList[i].GetComponent<Sprite>();
			// Cloned store item parents carry no Sprite, so only their Icon is set, in the loop
			// below.
			if(iconSprite == null) continue;
			
			// Setup mask camera
			iconSprite.SetCamera(maskCameraReference);
			slotItemList[i].layer = SupplyDropSlot.MaskLayerNumber;
		}
		
		// Setup all the slot item object layers
		total = slotItemList.Count;
		for(int i = 0; i < total; i++)
		{
			// Every item is expected to have a SupplyDropSlotItem with an Icon.
			SupplyDropSlotItem slotItem = slotItemList[i].GetComponent<SupplyDropSlotItem>();
			slotItem.gameObject.layer = SupplyDropSlot.MaskLayerNumber;
			slotItem.Icon.layer = SupplyDropSlot.MaskLayerNumber;
		}
	}
	
	// This method will clone all the store items and add them to the slot. The scale of
	// the store item icons will be multiplied by the itemScale property, and will set the layers
	// appropriately for the camera.
	private void cloneRelevantStoreItems()
	{
		GameObject[] items = StoreScrollList.sceneItems;
		foreach (GameObject item in items)
		{
			StoreItem storeItem = item.GetComponent<StoreItem>();
			// These default save keys are never offered as rewards.
			if (storeItem && storeItem.Icon && Type == SlotType.StoreItems
			    && storeItem.SaveKey != GameState.SaveKey.Character0
			    && storeItem.SaveKey != GameState.SaveKey.FlagDefault
			    && storeItem.SaveKey != GameState.SaveKey.GearRib)
			{
				if (storeItem.Type == StoreItem.ItemType.Character || storeItem.Type == StoreItem.ItemType.Flag
				    || storeItem.Type == StoreItem.ItemType.Gear || storeItem.Type == StoreItem.ItemType.Utility
				    || (storeItem.Type == StoreItem.ItemType.Wallpaper && (GameState.NOOK || Application.platform != RuntimePlatform.Android)))
				{
					GameObject itemParent = new GameObject();
					itemParent.AddComponent<SupplyDropSlotItem>();
					SupplyDropSlotItem slotItem = itemParent.GetComponent<SupplyDropSlotItem>();
					slotItem.genericType = SupplyDropSlotItem.ItemType.StoreItem;
					slotItem.Icon = Instantiate(storeItem.Icon) as GameObject;
					slotItem.StoreItemReference = item.GetComponent<StoreItem>();
					slotItemList.Add(itemParent);
					
					Sprite sprite = slotItem.Icon.GetComponent<Sprite>();
					sprite.SetCamera(maskCameraReference);

					slotItem.Icon.layer = itemParent.layer = slotItem.gameObject.layer = SupplyDropSlot.MaskLayerNumber;

					slotItem.Icon.transform.parent = itemParent.transform;
					itemParent.transform.parent = SlotItemPosition;
					itemParent.transform.position = new Vector3(0f, 0f, 0f);
					// The localPosition set after parenting is what counts. It places the item at
					// SlotItemPosition.
					itemParent.transform.localPosition = new Vector3(0f, 0f, 0f);
					
					slotItem.Icon.transform.position = new Vector3(0f, 0f, 0f);
					slotItem.Icon.transform.localPosition = new Vector3(0f, 0f, 0f);
					slotItem.Icon.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
				}
			}
		}
	}

	private void cloneRelevantStoreItemsFB()
	{
		var fbManager = GameObject.Find("FacebookManager").GetComponent<FacebookManager>();
		List<StoreItemInfo> storeItems = fbManager.storeItems;
		
		foreach (var item in storeItems)
		{
			if (Type == SlotType.FacebookStoreItems
			    && item.saveKey != GameState.SaveKey.Character0
			    && item.saveKey != GameState.SaveKey.FlagDefault)
			{
				if (item.itemType == StoreItem.ItemType.Character
				    || item.itemType == StoreItem.ItemType.Flag
				    || item.itemType == StoreItem.ItemType.Gear
				    || item.itemType == StoreItem.ItemType.Utility
				    || (item.itemType == StoreItem.ItemType.Wallpaper && (GameState.NOOK
				                                                          || Application.platform != RuntimePlatform.Android)))
				{
					GameObject itemParent = new GameObject();
					itemParent.AddComponent<SupplyDropSlotItem>();
					SupplyDropSlotItem slotItem = itemParent.GetComponent<SupplyDropSlotItem>();
					slotItem.genericType = SupplyDropSlotItem.ItemType.FacebookStoreItem;
					// thumbnailMaterials must have an entry for every materialIndex used by the
					// store items.
					slotItem.Icon = (GameObject)Instantiate(thumbnailBox);
					
					FacebookUiUtils.AssignSpriteStoreItemInfoThumbnail(slotItem.Icon.GetComponent<Sprite>(),
					                                                   thumbnailMaterials[item.materialIndex],
					                                                   item);
					slotItem.storeItemInfoReference = item;
					slotItemList.Add(itemParent);
					
					Sprite sp = slotItem.Icon.GetComponent<Sprite>();
					sp.SetCamera(maskCameraReference);
					
					itemParent.layer = slotItem.gameObject.layer = slotItem.Icon.layer = SupplyDropSlot.MaskLayerNumber;
					
					slotItem.Icon.transform.parent = itemParent.transform;
					itemParent.transform.parent = SlotItemPosition;
					itemParent.transform.position = new Vector3(0f, 0f, 0f);
					itemParent.transform.localPosition = new Vector3(0f, 0f, 0f);
					
					slotItem.Icon.transform.position = new Vector3(0f, 0f, 0f);
					slotItem.Icon.transform.localPosition = new Vector3(0f, 0f, 0f);
					slotItem.Icon.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
				}
			}
		}
	}
	
	// This method will determine the slot positions, deactivate the previous slot item from being displayed,
	// and start the spinning of the slot. Only used when the sup[ply drop is first used.
	public void startSpin()
	{
		lastTimeTicked = Time.realtimeSinceStartup;

		RewardText.Text = Localization.instance.Get("SupplyDrop.Instructions");
		// Each item enters above the center and leaves below it.
		slotItemStartPos = SlotItemPosition.position;
		slotItemStartPos.y += centerOffset;
		slotItemEndPos = SlotItemPosition.position;
		slotItemEndPos.y -= centerOffset;
		
		deactivateAllSlotItems();
		displayRandomItem();
		spinning = true;
		currentSpinSpeed = spinSpeed;
		// Clearing the stop flags lets the same slot be spun again.
		lastSpinIsNext = false;
		onLastSpin = false;
		shouldStop = false;
	}
	
	// This message will request that the slots stop spinning. This is called by the message sent
	// from the grubshead animation.
	public void requestStop()
	{
		// Repeated stop requests must not restart the wait and stop timers.
		if (!shouldStop)
		{
			currentWaitTimeBeforeSlowdown = waitTimeBeforeSlowdown;
			timeUntilStop = timeAfterTapUntilStop;
			shouldStop = true;
		}

		// We need to move the Tumbler slots out of the way if no Tumblers are left to spin
		// Otherwise, we'll have an empty gap in the middle of the UI
		int slotsSpinning = 0;
		for (int i = 0; i < slotComponents.Length; i++)
		{
			if (slotComponents[i].isSpinning())
			{
				slotsSpinning += 1;
			}
		}
		if (slotsSpinning == 0)
		{
			// Once no slot on this object is spinning, it is moved out of view.
			gameObject.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		}
	}

	// This method will stop the slot from spinning after it has reached the end of the current lap.
	private void stopSpin()
	{
		spinning = false;
		getCurrentSlotItemReward();

		// Only the last slot to stop arms the auto close timer, which Update then runs down.
		if (AllSlotsAreDone())
		{
			currentTimeUntilAutoClose = timeUntilAutoClose;
		}
	}
	
	// This will move and either deactivate or activate the slots depending on the time remaining
	// until the slot should auto-close and continue to the game, or the slot should still continue to
	// spin.
	// 1. The slot should slowly slow down and stop spinning after a certain time has elapsed.
	// 2. The slot should stop immediately (after the current item animation has completed) after the
	//    user has tapped.
	private void Update()
	{
		// Uses realtimeSinceStartup, so the timers ignore Time.timeScale.
		_deltaTime = Time.realtimeSinceStartup - currentTime;
		currentTime = Time.realtimeSinceStartup;
	
		if (spinning)
		{
			if (slotItemList.Count == 0)
			{
				// With an empty list there is nothing to move.
				return;
			}
			
			Vector3 pos = currentSlotItem.transform.position;
			// Movement is per frame, so currentSpinSpeed is in units per frame, not per second.
			pos.y -= currentSpinSpeed;
			currentSlotItem.transform.position = pos;
			
			// The end of a lap. A new item is placed back at the start position, above the center.
			if (currentSlotItem.transform.position.y <= slotItemEndPos.y)
			{
				if (!shouldStop)
				{
					displayRandomItem();

				}
				else if (lastSpinIsNext) // This is a flag to display the last item
				{
					onLastSpin = true;
					displayChosenItem();
				}
				else
				{
					if (currentWaitTimeBeforeSlowdown < 0)
					{
						currentSpinSpeed -= spinDecrement;
						// Speed is floored at spinDecrement so it never reaches zero. For example,
						// 0.5 with a decrement of 0.1 gives 0.4, 0.3, 0.2, 0.1, 0.1 and so on.
						if (currentSpinSpeed < spinDecrement)
						{
							currentSpinSpeed = spinDecrement;
						}
					}
					displayRandomItem();
				}
			}
			
			// Keep track of when the slot gets to the center so we can stop it
			if (currentSlotItem.transform.position.y <= SlotItemPosition.position.y && onLastSpin)
			{
				currentSlotItem.transform.position = SlotItemPosition.position;
				stopSpin();
			}
			
			// Slowly stop the supply drop animation
			if (shouldStop)
			{
				if (currentWaitTimeBeforeSlowdown < 0)
				{
					// We now only decrement time for the slots AFTER the "slowly spin" part
					timeUntilStop -= _deltaTime;
					if (timeUntilStop <= 0)
					{
						lastSpinIsNext = true;
					}
				}
				else
				{
					currentWaitTimeBeforeSlowdown -= _deltaTime;
				}
			}
		}
		else if (currentTimeUntilAutoClose > 0)
		{
			currentTimeUntilAutoClose -= _deltaTime;
			if (currentTimeUntilAutoClose <= 0)
			{
				SendMessageUpwards("CloseSupplyDrop");
			}
		}
	}
	
	// This method will find a random item in the slotItemList and display the item if it's not already
	// been displayed.
	private void displayRandomItem()
	{
		// Deactivate the previous slot item
		if (currentSlotItem)
		    currentSlotItem.SetActiveRecursively(false);

		// Display a new one
		int randomNumber = Random.Range(0, slotItemList.Count);
		// The same item twice is avoided by stepping to the next index. If the current item is
		// last, a reroll over 0 to Count-2 cannot return it. A one-item list repeats its item.
		if (currentSlotItem == slotItemList[randomNumber])
		{
			if (randomNumber < slotItemList.Count - 1)
			{
				randomNumber++;
			}
			else
			{
				randomNumber = Random.Range(0, slotItemList.Count - 1);
			}
		}

		slotItemList[randomNumber].SetActiveRecursively(true);
		currentSlotItem = slotItemList[randomNumber];
		currentSlotItem.transform.position = slotItemStartPos;
		
		AudioMgr.Instance.PlayAtVolume(tickAudioClip, 1.0f);
	}
	
	private void displayChosenItem()
	{
		// The final item comes from the weighted pick, unlike the random items shown during the
		// spin.
		int newSelection = determineItemNumber();
		currentSlotItem.SetActiveRecursively(false);
		
		slotItemList[newSelection].SetActiveRecursively(true);
		currentSlotItem = slotItemList[newSelection];
		slotItemList[newSelection].SetActiveRecursively(true);
		currentSlotItem = slotItemList[newSelection];
		currentSlotItem.transform.position = slotItemStartPos;
	}
	
	// This method will call the GiveReward method of the item currently stopped in the slot,
	// and send all the appropriate messages.
	// If the reward is currency, then the GiveReward method will return true, and the audio
	// to when the currency is given out.
	private void getCurrentSlotItemReward()
	{
		SupplyDropSlotItem script = currentSlotItem.GetComponent<SupplyDropSlotItem>();
		
		if (Type == SlotType.StoreItems)
		{
			AudioMgr.Instance.PlayAtVolume(gearAudioClip, 1.0f);
			Debug.Log("got store item");
		}
		else
		{
			AudioMgr.Instance.PlayAtVolume(currencyAudioClip, 1.0f);
			Debug.Log("got " + script.currencyAmount + " coins");
		}
		// False means the item is already owned. The reward text is still updated.
		if (!script.GiveReward())
		{
			Debug.Log("already have item");
		}
		
		updateRewardText();
	}
	
	// This method will display the appropriate message to the user depending on what was won.
	private void updateRewardText()
	{
		SupplyDropSlotItem script = currentSlotItem.GetComponent<SupplyDropSlotItem>();
		if (script.genericType == SupplyDropSlotItem.ItemType.Currency)
		{
			// %N is replaced with the amount and %M with the currency name.
			RewardText.Text = Localization.instance.Get("SupplyDrop.ReceivedCurrency").Replace("%N", script.currencyAmount.ToString()).Replace("%M", script.CurrencyString);
			SessionStats.Instance.GotSupplyDropReward(
				SupplyDropSlotItem.ItemType.Currency,
				script.currencyAmount.ToString() + " " + script.CurrencyString);
		}
		if (script.genericType == SupplyDropSlotItem.ItemType.StoreItem)
		{
			SessionStats.Instance.GotSupplyDropReward(
				SupplyDropSlotItem.ItemType.StoreItem,
				script.StoreItemReference.ItemName);
			switch (script.StoreItemReference.Type)
			{
				case StoreItem.ItemType.Flag:
					RewardText.Text = Localization.instance.Get("SupplyDrop.ReceivedFlag").Replace("%N", script.StoreItemReference.ItemName);
					break;
				case StoreItem.ItemType.Character:
					RewardText.Text = Localization.instance.Get("SupplyDrop.ReceivedCharacter").Replace("%N", script.StoreItemReference.ItemName);					
					break;
				case StoreItem.ItemType.Utility:
					RewardText.Text = Localization.instance.Get("SupplyDrop.ReceivedUtility").Replace("%N", script.StoreItemReference.ItemName);					
					break;
				case StoreItem.ItemType.Wallpaper:
					RewardText.Text = Localization.instance.Get("SupplyDrop.ReceivedWallpaper").Replace("%N", script.StoreItemReference.ItemName);					
					break;
				case StoreItem.ItemType.Gear:
					RewardText.Text = Localization.instance.Get("SupplyDrop.ReceivedGear").Replace("%N", script.StoreItemReference.ItemName);					
					break;
				// Other store item types leave the text unchanged.
				default:
					break;
			}
		}
		if (script.genericType == SupplyDropSlotItem.ItemType.FacebookStoreItem)
		{
			// The key is built from the enum name, for example "SupplyDrop.ReceivedFlag", so it
			// matches the keys used for store items.
			RewardText.Text = Localization.instance.Get("SupplyDrop.Received" + script.storeItemInfoReference.itemType).Replace("%N", script.storeItemInfoReference.itemName);
		}
	}
	
	// Determines the item number dependent on the percentages.
	private int determineItemNumber()
	{
		// Determine the item number that will be chosen based on a random number generated from the total percentage.
		float randomNumber = Random.Range(0.0f, totalPercentage);
		// maxPercentRange holds each item's cumulative upper bound. For example, with bounds 75
		// and 100, a roll of 60 picks item 0 and a roll of 80 picks item 1.
		for (int i = 0; i < slotItemList.Count; i++)
		{
			SupplyDropSlotItem script = slotItemList[i].GetComponent<SupplyDropSlotItem>();
			if (randomNumber <= script.maxPercentRange)
			{
				return i;
			}
		}
		// Catches a roll just above the last bound caused by float rounding.
		return (slotItemList.Count - 1);
	}
	
	// This message will determine the total cost of all the slot items. This is used later when trying to
	// determine the percentage of chance that a specific slot item will come up.
	private void determineTotalCost()
	{
		totalCost = 0;
		for (int i = 0; i < slotItemList.Count; i++)
		{
			SupplyDropSlotItem script = slotItemList[i].GetComponent<SupplyDropSlotItem>();
			if (script.StoreItemReference && Type == SlotType.StoreItems)
			{
				totalCost += 1/script.StoreItemReference.SupplyDropWeight;
			}
			else if (script.storeItemInfoReference != null && Type == SlotType.FacebookStoreItems)
			{
				totalCost += 1f/script.storeItemInfoReference.coinCost;
			}
			else
			{
				float convertedCost = script.currencyAmount;
				if (script.currencyType == SupplyDropSlotItem.CurrencyType.Grubs)
				{
					convertedCost *= SupplyDropSlotItem.GrubCoinValue;
				}
				totalCost += 1f/script.currencyAmount;
			}
		}
		
		getProportions();
	}

	// This method will determine the percentage chance score for all the slot items. This made use of the
	// total cost property.
	private void getProportions()
	{
		// Chance is inversely proportional to cost or weight. Coins of 100 and 300 give 0.01 and
		// 0.0033, which become 75% and 25%, with cumulative bounds of 75 and 100.
		totalPercentage = 0;
		for (int i = 0; i < slotItemList.Count; i++)
		{
			SupplyDropSlotItem script = slotItemList[i].GetComponent<SupplyDropSlotItem>();
			float percent = 0;
			if (script.StoreItemReference && Type == SlotType.StoreItems)
			{
				// A larger SupplyDropWeight makes the item rarer.
				percent = (((1/script.StoreItemReference.SupplyDropWeight)/totalCost));
			}
			else if (script.storeItemInfoReference != null && Type == SlotType.FacebookStoreItems)
			{
				percent = (((1f/script.storeItemInfoReference.coinCost)/totalCost));
			}
			else
			{
				float convertedCost = script.currencyAmount;
				if (script.currencyType == SupplyDropSlotItem.CurrencyType.Grubs)
				{
					// Grubs are converted to their coin value before inverting.
					convertedCost *= SupplyDropSlotItem.GrubCoinValue;
				}
				percent = ((1/convertedCost)/totalCost);
			}

			percent *= 100;
			totalPercentage += percent;
			script.maxPercentRange = totalPercentage;
		}
	}
	
	// This method will return whether or not the slots are still spinning.
	public bool isSpinning()
	{
		return spinning;
	}
	
	// This method will determine if all the slots in the entire supply drop are done spinning.
	private bool AllSlotsAreDone()
	{
		int slotsDone = 0;
		for (int i = 0; i < slotComponents.Length; i++)
		{
			if (!slotComponents[i].isSpinning())
			{
				slotsDone++;
			}
		}
		
		if (slotsDone == slotComponents.Length)
		{
			return true;
		}
		return false;
	}
	
	// This method will deactivate all the items in the slot.
	private void deactivateAllSlotItems()
	{
		int total = slotItemList.Count;
		for (int i = 0; i < total; i++)
		{
			slotItemList[i].SetActiveRecursively(false);
		}
	}
}
