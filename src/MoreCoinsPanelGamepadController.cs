/*
 * Builds gamepad navigation for a coin store scroll list and keeps it in step with the store
 * panel. Awake wraps each scroll-list item that carries a MoreCoinsItem in its own one-button
 * group, then subscribes to the panel's static removal and ownership events, which OnDestroy
 * unsubscribes. Action asks the panel to buy the selected item before running the base action, and
 * either event drops the matching group.
 */
using UnityEngine;

public class MoreCoinsPanelGamepadController : PanelGamepadController 
{
	public UIScrollList storeScrollList;	// equiv. shopScrollList
	public MoreCoinsPanel moreCoinsPanel;	// equiv. mainShopPanel
	
	private bool _itemsAdded = false;
	
	[System.Serializable]
	public class MoreCoinsPanelButton : ScrollPanelButton {
		public MoreCoinsItem moreCoinsItem;		// equiv. itemFull
		public string methodToInvoke;
		
		public MoreCoinsPanelButton(MoreCoinsItem item) {
			moreCoinsItem = item;
		}
	}
	
	private new void Awake() {
		// then run the super awake stuff
		base.Awake();
		
		if(!_itemsAdded)
		{
			int scrollListSceneItemsCount = storeScrollList.sceneItems.Length;
			// Walking backwards while inserting at index 0 keeps the new groups in scene order,
			// placed before any groups already in the list.
			for(int i = scrollListSceneItemsCount - 1; i >= 0; i--)
			{
				MoreCoinsItem moreCoinsItem = storeScrollList.sceneItems[i].gameObject.GetComponent<MoreCoinsItem>();
				
				if(moreCoinsItem != null)
				{
					// Create new Button Group for every button
					PanelButtonGroup btnGroup = new PanelButtonGroup();
					
					// Create new Button for every ScrollList item
					MoreCoinsPanelButton moreCoinsBtn = new MoreCoinsPanelButton(moreCoinsItem);
					moreCoinsBtn.button = moreCoinsItem.gameObject.GetComponentInChildren<UIActionBtn>();
					moreCoinsBtn.highlightObject = moreCoinsItem.buyButton;
					moreCoinsBtn.scrollList = this.storeScrollList;
					moreCoinsBtn.listItemContainer = moreCoinsItem.gameObject.GetComponent<UIListItemContainer>();
					btnGroup.buttons.Add(moreCoinsBtn);
					buttonGroups.Insert(0, btnGroup);
					
				}
			}
			_itemsAdded = true;
		}
		
		// These are static events, so the matching unsubscribe in OnDestroy stops a destroyed
		// controller from still being called.
		MoreCoinsPanel.itemRemovedFromList += OnItemRemovedFromList;
		MoreCoinsPanel.itemMarkedAsOwned += OnItemMarkedAsOwned;
	}
	
	void OnDestroy()
	{
		MoreCoinsPanel.itemRemovedFromList -= OnItemRemovedFromList;
		MoreCoinsPanel.itemMarkedAsOwned -= OnItemMarkedAsOwned;
	}
	
	protected override void Action()
	{
		// Only store buttons start a purchase; any other selected button just runs the base
		// action.
		if(_selectedButton is MoreCoinsPanelButton)
		{
			MoreCoinsPanelButton mBtn = _selectedButton as MoreCoinsPanelButton;
			moreCoinsPanel.requestToBuyItem(mBtn.moreCoinsItem);
		}
		base.Action();
	}
	
	private void OnItemRemovedFromList(MoreCoinsItem item)
	{
		Debug.Log("MCPGC::OnItemRemovedFromList");
		RemoveItem(item);
	}
	
	private void OnItemMarkedAsOwned(MoreCoinsItem item)
	{
		RemoveItem(item);
	}
	
	/// <summary>
	/// Returns after the first match, so at most one group is removed per item, and an item with no
	/// button changes nothing.
	/// </summary>
	private void RemoveItem(MoreCoinsItem item)
	{
		for(int i = 0; i < buttonGroups.Count; i++)
		{
			for(int j = 0; j < buttonGroups[i].buttons.Count; j++)
			{
				
				if(buttonGroups[i].buttons[j] is MoreCoinsPanelButton)
				{
					MoreCoinsPanelButton btn = buttonGroups[i].buttons[j] as MoreCoinsPanelButton;
					
					if (btn.moreCoinsItem == item) {
						Debug.Log ("REMOVING ITEM: " + item.ProductID);
						removeButtonGroup(buttonGroups[i]);
						return;
					}
				}
			}
		}
	}
}
