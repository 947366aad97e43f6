/*
 * Builds the gamepad navigation groups for the store panel and turns a press on a store button
 * into a purchase message. Start makes one group per non-wallpaper StoreItem in the scroll list
 * and then appends single-button groups for the more-coins and home buttons. OnEnable looks for a
 * FlashSale under the list and inserts its group at the front. Each store group rebuilds its
 * buttons from the item's state in updateGroup. Action sends the selected button's method name to
 * its item's GameObject before running the base action.
 */
using UnityEngine;

public class StorePanelGamepadController : PanelGamepadController 
{

    /// <summary>
    /// A scroll-list button bound to a store object; Action sends methodToInvoke by name to that
    /// object's GameObject through SendMessage.
    /// </summary>
    [System.Serializable]
    public class StorePanelButton : ScrollPanelButton 
    {
        public MonoBehaviour storeItem;
        public string methodToInvoke;
        public StorePanelButton (MonoBehaviour item)
        {
            storeItem = item;
        }
    }

    //Specialized class for StorePanelGamepad for store item buttons
    public class StorePanelButtonGroup : PanelButtonGroup 
	{
		private StoreItem storeItem;
        private UIScrollList scrollList;

        /// <summary>
        /// Calls updateGroup at once, so the group holds its buttons as soon as it is constructed.
        /// </summary>
        public StorePanelButtonGroup(StoreItem item, UIScrollList list)
		{
			storeItem = item;
            scrollList = list;
			updateGroup();
		}
		
		/// <summary>
		/// On an empty group, an owned item gets one coin button highlighting LongBuyBar; an
		/// unowned item gets a coin button and a grub button, each only if its price text exists.
		/// An unowned item with neither text keeps an empty group, so every call tries to build it
		/// again.
		/// </summary>
		public override void updateGroup()
		{
			if(buttons.Count == 0)
			{
				if(storeItem.isOwned)
				{
					StorePanelButton ownedButton = new StorePanelButton(storeItem);
					ownedButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
					if(storeItem.LongBuyBar != null)
					{
						ownedButton.highlightObject = storeItem.LongBuyBar.gameObject;
					}
                    ownedButton.scrollList = scrollList;
                    ownedButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
					ownedButton.methodToInvoke = "buyItemWithCoins";
					buttons.Add(ownedButton);
					return;
				}
				
				if(storeItem.PriceText != null)
				{
					StorePanelButton priceButton = new StorePanelButton(storeItem);
					priceButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
					priceButton.highlightObject = storeItem.PriceText.transform.parent.gameObject;
                    priceButton.scrollList = scrollList;
                    priceButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
					priceButton.methodToInvoke = "buyItemWithCoins";
					buttons.Add(priceButton);
				}
				
				// The coin and grub buttons share the same UIActionBtn and differ only in the
				// highlighted price parent and the method they send.
				if(storeItem.GrubPriceText != null)
				{
					StorePanelButton grubPriceButton = new StorePanelButton(storeItem);
					grubPriceButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
					grubPriceButton.highlightObject = storeItem.GrubPriceText.transform.parent.gameObject;
                    grubPriceButton.scrollList = scrollList;
                    grubPriceButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
					grubPriceButton.methodToInvoke = "buyItemWithGrubs";
					buttons.Add(grubPriceButton);
				}
			}else if(buttons.Count > 1 && storeItem.isOwned)
			{
				//We need to clear the buttons and make an owned button
				buttons.Clear();
				// The rebuild runs only with more than one button. For example, an item with both
				// prices has 2 buttons and collapses to 1 once owned. An item with only a coin
				// price keeps its single price button after purchase.
				StorePanelButton ownedButton = new StorePanelButton(storeItem);
				ownedButton.button = storeItem.gameObject.GetComponentInChildren<UIActionBtn>();
				if(storeItem.LongBuyBar != null)
				{
					ownedButton.highlightObject = storeItem.LongBuyBar.gameObject;
				}
				
				ownedButton.scrollList = scrollList;
                    ownedButton.listItemContainer = storeItem.gameObject.GetComponent<UIListItemContainer>();
				ownedButton.methodToInvoke = "buyItemWithCoins";
				buttons.Add(ownedButton);
			}
		}
	}
	
	//Specialized class for FlashSale
	public class FlashSalePanelButtonGroup : PanelButtonGroup 
	{
		private FlashSale flashSale;
		private UIScrollList scrollList;
		public FlashSalePanelButtonGroup(FlashSale sale, UIScrollList list)
		{
			flashSale = sale;
			scrollList = list;
			updateGroup();
		}
		
		public override void updateGroup()
		{
			// A sale gets its button only while the group is empty and the sale is not sold out.
			if(buttons.Count == 0 && flashSale.soldOut == false)
			{
				if(flashSale.IAPSale)
				{
				}else
				{
					StorePanelButton saleButton = new StorePanelButton(flashSale);
					saleButton.scrollList = scrollList;
					saleButton.listItemContainer = flashSale.gameObject.GetComponent<UIListItemContainer>();
					saleButton.highlightObject = flashSale.storeItemBar;
					saleButton.methodToInvoke = "purchaseSale";
					if(flashSale.usesPremium)
					{
						saleButton.button = flashSale.gameObject.GetComponentInChildren<UIActionBtn>();
					}else
					{
						saleButton.button = flashSale.gameObject.GetComponentInChildren<UIActionBtn>();
					}
					
					buttons.Add(saleButton);
				}
			}else if(flashSale.soldOut == true)
			{
				//We need to clear the button methods going to FlashSale
				foreach(StorePanelButton sb in buttons)
				{
					// The buttons stay in the group, but Action now sends an empty method name
					// instead of purchaseSale.
					sb.methodToInvoke = string.Empty;
				}
			}
		}
	}
    public UIScrollList storeScrollList;
    public GameObject moreCoinsGameObject;
    public GameObject homeGameObject;

    void Start()
    {
        storeScrollList.repositionOnEnable = false;
        int setlength = storeScrollList.sceneItems.Length;
        for (int i = 0; i < setlength; i++)
        {
            // The StoreItem may sit on a child of the scene item. Items without one, and wallpaper
            // items, get no group.
            StoreItem item = storeScrollList.sceneItems[i].gameObject.GetComponentInChildren<StoreItem>();
            if (item != null)
            {
                if (item.Type == StoreItem.ItemType.Wallpaper)
                {
                    continue;
                }
				
                StorePanelButtonGroup group = new StorePanelButtonGroup(item, storeScrollList);
                buttonGroups.Add(group);
            }
        }
		
		// These groups go after all store item groups, each holding one plain PanelButton.
		PanelButtonGroup moreCoinsGroup = new PanelButtonGroup();
		PanelButton moreCoinsPanelButton = new PanelButton();
		moreCoinsPanelButton.button = moreCoinsGameObject.GetComponent<UIActionBtn>();
		moreCoinsGroup.buttons.Add(moreCoinsPanelButton);
		buttonGroups.Add(moreCoinsGroup);
		
		PanelButtonGroup homeGroup = new PanelButtonGroup();
		PanelButton homePanelButton = new PanelButton();
		homePanelButton.button = homeGameObject.GetComponent<UIActionBtn>();
		homeGroup.buttons.Add(homePanelButton);
		buttonGroups.Add(homeGroup);
    }
	
	/// <summary>
	/// The search runs only while no sale has been found, so the sale group is inserted at most
	/// once. If no sale exists, the search repeats on every enable.
	/// </summary>
	private FlashSale _flashSale;
	void OnEnable()
	{
        base.OnEnable();
		if (_flashSale == null)
		{
			_flashSale = storeScrollList.GetComponentInChildren<FlashSale>();
			if (_flashSale)
			{
			   FlashSalePanelButtonGroup group = new FlashSalePanelButtonGroup(_flashSale, storeScrollList);
			   // Index 0 puts the sale group ahead of every group added in Start.
			   buttonGroups.Insert(0, group);
			}
		}
	}

    protected override void Action()
	{
        if(_selectedButton is StorePanelButton)
		{
			StorePanelButton storeButton = _selectedButton as StorePanelButton;
            // The message goes out before base.Action, and DontRequireReceiver keeps a target
            // without that method from raising an error.
            storeButton.storeItem.gameObject.SendMessage(storeButton.methodToInvoke, SendMessageOptions.DontRequireReceiver);
		}
		
		base.Action();
    }
}
