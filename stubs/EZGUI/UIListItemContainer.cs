// Stand-in for EZ GUI's UIListItemContainer (AnBSoft plug-in): the root of a UIScrollList item, holding its controls, data and place in the list.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	object data;
	int index;
	internal UIScrollList list;

	public object Data
	{
		get { return data; }
		set { data = value; }
	}

	public int Index
	{
		get { return index; }
		set { index = value; }
	}

	public UIScrollList GetScrollList()
	{
		return list;
	}

	// The controls under the item are found when needed (GetComponentsInChildren): nothing to cache.
	public void ScanChildren()
	{
	}
}
