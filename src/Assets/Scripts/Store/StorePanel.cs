using UnityEngine;
using System.Collections;

// The gear store panel: a scroll list of StoreItem rows, and the coin and grub counters that follow the purchases.
public class StorePanel : MonoBehaviour
{
	// Set before the panel comes in to scroll the list to the last gear chosen (the first gear row when none was)
	public static bool IsScrollingToGear = false;
	
	public UIScrollList ScrollList;
	public SpriteText CoinText;
	public SpriteText GrubText;
	
	void OnEnable()
	{
		StoreItem.CoinsUpdated += OnCoinsUpdated;
		StoreItem.GrubsUpdated += OnGrubsUpdated;
		MoreCoinsItem.GrubsUpdated += OnGrubsUpdated;
		OnCoinsUpdated();
		OnGrubsUpdated();
		SessionStats.Instance.UpdateGameFlow(name);
		ScrollList.repositionOnEnable = false;
		
		if(IsScrollingToGear)
		{
			IsScrollingToGear = false;
			StartCoroutine(ScrollToGear());
		}
		else
		{
			ScrollList.ScrollListTo(0f);
		}
	}
	
	// A frame later, once the list holds its rows
	private IEnumerator ScrollToGear()
	{
		yield return null;
		UIListItemContainer gearRow = null;
		for(int i = 0; i < ScrollList.Count; i++)
		{
			StoreItem item = ScrollList.GetItem(i).gameObject.GetComponentInChildren<StoreItem>();
			if(item != null && item.Type == StoreItem.ItemType.Gear && (gearRow == null || SaveKeyStoreItemMap.GetGearBySaveKey(item.SaveKey) == StoreItem.LastGearSelected))
			{
				gearRow = (UIListItemContainer)ScrollList.GetItem(i);
			}
		}
		if(gearRow != null)
		{
			ScrollList.ScrollToItem(gearRow, 0f);
		}
	}
	
	void OnDisable()
	{
		StoreItem.CoinsUpdated -= OnCoinsUpdated;
		StoreItem.GrubsUpdated -= OnGrubsUpdated;
		MoreCoinsItem.GrubsUpdated -= OnGrubsUpdated;
	}
	
	private void OnCoinsUpdated()
	{
		CoinText.Text = GameState.Instance.Coins.ToString("n0");
	}
	
	private void OnGrubsUpdated()
	{
		GrubText.Text = GameState.Instance.GrubCount.ToString();
	}
	
	// The supply drop's slots send this up once they have stopped and shown their rewards a while
	private void CloseSupplyDrop()
	{
		SupplyDropPopup.Instance.transform.localPosition = new Vector3(1000.0f, 1000.0f, 1000.0f);
	}
	
	private void OnMoreCoinsPressed()
	{
		UIPanelManager.instance.BringIn("MoreCoinsPanel");
	}
	
	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}
}
