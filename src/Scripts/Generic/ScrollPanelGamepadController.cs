using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollPanelGamepadController : PanelGamepadController
{
	public enum PopulationMethod {
		Search,		// searches child scroll lists for their items, adds them to the top of the stack
		SceneItems	// takes scene objects and adds them to the top of the stack
	}

	public List<ScrollPanelButton> scrollButtons;
	public bool autoPopulateScrollItems = false;
	public PopulationMethod populationMethod;

	void Start() {
		insertScrollButtons();
	}

	protected void OnEnable() {
		base.OnEnable();

		if (autoPopulateScrollItems) {
			if (populationMethod == PopulationMethod.Search) {
				StartCoroutine("FindAndAddScrollButtons");
			}
			else {
				AddScrollButtonsFromSceneItems();
			}
		}
	}

	protected void OnDisable() {
		base.OnDisable();
		if (this.autoPopulateScrollItems) {
			clearAllScrollItems();
		}
	}
	
	void AddScrollButtonsFromSceneItems() {

		UIScrollList[]		lists	= this.gameObject.GetComponentsInChildren<UIScrollList>();
		
		foreach (UIScrollList t_list in lists) {
			for (int j=t_list.sceneItems.Length-1; j >= 0; j--) {
				insertScrollButtonWithGroup(t_list, t_list.sceneItems[j].GetComponent<UIListItemContainer>());
			}
		}
	}

	IEnumerator FindAndAddScrollButtons() {

		// make sure UIScrollList's realized their items first
		yield return null;

		UIScrollList[]	lists	= this.gameObject.GetComponentsInChildren<UIScrollList>();
		
		foreach (UIScrollList t_list in lists) {
			UIListItemContainer[]	listItemContainers	= t_list.GetComponentsInChildren<UIListItemContainer>();
			int						numItems			= listItemContainers.Length;

			// note: use a downward iterating for when we have more than one - we insert them at the top of our list, so we'll be able to go down
			for (int i=numItems-1; i>=0; i--) {
				insertScrollButtonWithGroup(t_list, listItemContainers[i]);
			}
		}
	}


	private void insertScrollButtonWithGroup(UIScrollList list, UIListItemContainer listItemContainer){
		// add to front of the list, insert so not initial selected items.
		PanelButtonGroup newGroup = new PanelButtonGroup();
		ScrollPanelButton newScrollPanelButton = new ScrollPanelButton();
		newScrollPanelButton.highlightObject = listItemContainer.gameObject;
		newScrollPanelButton.scrollList = list;
		newScrollPanelButton.listItemContainer = listItemContainer;
		UIActionBtn actionButton = listItemContainer.GetComponentInChildren<UIActionBtn>();
		if(actionButton){
			newScrollPanelButton.button = actionButton;
		}
		newGroup.buttons.Add(newScrollPanelButton);
		buttonGroups.Insert(0, newGroup);
	}

	protected virtual void insertScrollButtons() {

		int count = scrollButtons.Count;

		// add to front of the list, insert so not initial selected items.
		for (int i=count-1; i >= 0; --i )
		{
			PanelButtonGroup newGroup = new PanelButtonGroup();
			newGroup.buttons.Add(scrollButtons[i]);
			buttonGroups.Insert(0, newGroup);
		}
	}

	public void clearAllScrollItems() {
		List<PanelButtonGroup> scrollButtonGroups = new List<PanelButtonGroup>();

		for( int i=0; i<buttonGroups.Count; i++){
			bool isScrollItem = false;
			for (int j=0; j<buttonGroups[i].buttons.Count;j++){
				// detect whether is scroll item
				if(buttonGroups[i].buttons[j] is ScrollPanelButton){
					isScrollItem = true;
				}
			}
			if (isScrollItem) {
				scrollButtonGroups.Add(buttonGroups[i]);
			}
		}

		// remove them all
		while(scrollButtonGroups.Count > 0){
			// remove the top one, array shifts each time
			removeButtonGroup(scrollButtonGroups[0]);
			scrollButtonGroups.RemoveAt(0);	// keep a synchronized array
		}
		scrollButtonGroups = null;

		scrollButtons.Clear();
	}
}
