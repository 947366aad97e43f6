// Stand-in for EZ GUI's UIScrollList (AnBSoft plug-in): an ordered list of items (children of the list's object),
// a scroll position from 0 (first item) to 1 (last), and snapping to an item, which is reported to the snap delegates.
// Scrolls take effect at once, whatever time they are given.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public GameObject[] sceneItems = new GameObject[0];
	public bool repositionOnEnable = true;

	List<IUIListObject> items = new List<IUIListObject>();
	float scrollPos;
	IUIListObject snappedItem;
	ItemSnappedDelegate itemSnappedDel;

	public int Count
	{
		get { return items.Count; }
	}

	public int numItems
	{
		get { return items.Count; }
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
		set { ScrollListTo(value); }
	}

	public IUIListObject SnappedItem
	{
		get { return snappedItem; }
	}

	void OnEnable()
	{
		if (repositionOnEnable)
			PositionItems();
	}

	// The scene items join the list, and it snaps to the item at its scroll position.
	void Start()
	{
		for (int i = 0; i < sceneItems.Length; i++)
			if (sceneItems[i] != null)
				AddItem(sceneItems[i]);
		if (snappedItem == null && items.Count > 0)
			ScrollToItem(Mathf.RoundToInt(scrollPos * (items.Count - 1)), 0f);
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		itemSnappedDel += del;
	}

	public void AddItem(GameObject itemGO)
	{
		InsertItem(Container(itemGO), items.Count);
	}

	public void AddItem(IUIListObject item)
	{
		InsertItem(item, items.Count);
	}

	// A clone of the prefab joins the end of the list.
	public IUIListObject CreateItem(GameObject prefab)
	{
		UIListItemContainer item = Container((GameObject)Instantiate(prefab));
		InsertItem(item, items.Count);
		return item;
	}

	static UIListItemContainer Container(GameObject go)
	{
		UIListItemContainer c = go.GetComponent<UIListItemContainer>();
		return c != null ? c : go.AddComponent<UIListItemContainer>();
	}

	// The item becomes the list's child at that place (moved there if it was in the list already) and is active.
	public void InsertItem(IUIListObject item, int position)
	{
		items.Remove(item);
		items.Insert(Mathf.Clamp(position, 0, items.Count), item);
		item.gameObject.transform.parent = transform;
		if (!item.gameObject.activeSelf)
			item.gameObject.SetActive(true);
		UIListItemContainer c = item as UIListItemContainer;
		if (c != null)
			c.list = this;
		PositionItems();
	}

	// An item that is not destroyed leaves the list's object and is deactivated.
	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count)
			return;
		IUIListObject item = items[index];
		items.RemoveAt(index);
		UIListItemContainer c = item as UIListItemContainer;
		if (c != null)
			c.list = null;
		if (item == snappedItem)
			snappedItem = null;
		if (destroy)
			Destroy(item.gameObject);
		else
		{
			item.gameObject.transform.parent = null;
			item.gameObject.SetActive(false);
		}
		PositionItems();
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		RemoveItem(items.IndexOf(item), destroy);
	}

	public void ClearList(bool destroy)
	{
		while (items.Count > 0)
			RemoveItem(items.Count - 1, destroy);
		scrollPos = 0f;
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	// Each item's Index is its place in the list.
	public void PositionItems()
	{
		for (int i = 0; i < items.Count; i++)
			items[i].Index = i;
	}

	public void ScrollListTo(float pos)
	{
		scrollPos = Mathf.Clamp01(pos);
	}

	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		ScrollToItem(items.IndexOf(item), scrollTime);
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= items.Count)
			return;
		scrollPos = items.Count > 1 ? index / (float)(items.Count - 1) : 0f;
		snappedItem = items[index];
		if (itemSnappedDel != null)
			itemSnappedDel(snappedItem);
	}

	// One item up from the given index (-1: from the snapped item, else the one at the scroll position).
	public void NudgeListUp(int index = -1, float scrollTime = 0f)
	{
		ScrollToItem(Mathf.Max(From(index) - 1, 0), scrollTime);
	}

	public void NudgeListDown(int index = -1, float scrollTime = 0f)
	{
		ScrollToItem(Mathf.Min(From(index) + 1, items.Count - 1), scrollTime);
	}

	int From(int index)
	{
		if (index >= 0)
			return index;
		return snappedItem != null ? snappedItem.Index : Mathf.RoundToInt(scrollPos * (items.Count - 1));
	}
}
