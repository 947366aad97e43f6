using UnityEngine;

// A gamepad-selectable button on a scroll list's item: selecting it scrolls the list to the item and shows its highlight.
[System.Serializable]
public class ScrollPanelButton : PanelButton
{
	public GameObject highlightObject;
	public UIScrollList scrollList;
	public UIListItemContainer listItemContainer;
}
