/*
 * Lays out received gift panes in a grid inside a scrolling list and rebuilds that grid on demand.
 * AddPane puts each pane in the current row container and starts new rows as columns fill.
 * RefreshPanes reads back the panes' GiftInfos, clears everything and re-adds them in order. Start
 * publishes Instance and subscribes to FacebookGiftPane.OnSupplyDropPaneUsed. When that event
 * fires, the popup is shown, the gift is used through FacebookManager, its pane leaves the list
 * and the grid is rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookInboxPanel : MonoBehaviour 
{
	public GameObject giftPane;
	public GameObject supplyDropPopup;
	public GameObject supplyDropCrate;
	public Material supplyDropCrateWhiteMaterial;
	public GameObject facebookMaskCamera;

	public AudioClip supplyDropOpenClip;
	
	UIPanelManager uiPanelManager;
	
	private static FacebookInboxPanel instance;
	public static FacebookInboxPanel Instance
	{
		get
		{
			return instance;
		}
	}
	
	public int numColumns = 3;
	int currentColumn = 0;
	public Vector2 originPoint = new Vector2(-3.0f, 2.0f);
	public Vector2 paneSpacing = new Vector2(5.0f, 3.0f);
	
	public UIScrollList scrollingList;
	
	/// <summary>
	/// panes holds the instantiated gift panes in display order. paneRows holds the row containers,
	/// one per row, including the empty row that is started as soon as a row fills.
	/// </summary>
	List<GameObject> panes = new List<GameObject>();
	List<GameObject> paneRows = new List<GameObject>();
	
	GameObject currentPaneRow = null;
	
	FacebookGiftPane selectedGiftPane = null;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(WaitOneFrame());
		
		instance = this;
		FacebookGiftPane.OnSupplyDropPaneUsed += OnSupplyDropPaneUsed;
		facebookMaskCamera.SetActiveRecursively(false);
		uiPanelManager = GameObject.Find("FacebookPanelManager").GetComponent<UIPanelManager>();
	}
	
	IEnumerator WaitOneFrame()
	{
		yield return null;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void RefreshPanes()
	{
		// Panes are walked back to front and each GiftInfo is inserted at index 0, so the stored
		// list keeps the original display order.
		List<GiftInfo> storedGiftInfos = new List<GiftInfo>();
		int numPanes = panes.Count;
		
		for(int i = numPanes - 1; i >= 0; i--)
		{
			GameObject pane = panes[i];
			// The pane is activated first because GetComponentInChildren skips inactive objects by
			// default. Panes without a FacebookGiftPane are dropped from the rebuild.
			pane.SetActiveRecursively(true);
			FacebookGiftPane component = pane.GetComponentInChildren<FacebookGiftPane>();
			
			if(!component)
				continue;
			storedGiftInfos.Insert(0, component.GiftInfo);
		}
		
		ClearPanes();
		
		currentColumn = 0;
		
		int displayPanes = storedGiftInfos.Count;
		for(int i = 0; i < displayPanes; i++)
		{
			AddPane(storedGiftInfos[i]);
		}
		
		UpdateGiftPaneDisplays();
	}
	
	public void AddPane(GiftInfo info)
	{
		// Creates the first row lazily, both at startup and after ClearPanes resets
		// currentPaneRow.
		if(currentPaneRow == null)
		{
			AddNewRow();
		}
		
		UIListItemContainer uiListItem = currentPaneRow.GetComponent<UIListItemContainer>();
		
		// A row joins the scroll list only when it gets its first pane, so a trailing empty row
		// stays out of the list.
		if(uiListItem.GetScrollList() == null)
			scrollingList.AddItem(uiListItem);
		
		GameObject newItem = (GameObject)Instantiate(giftPane);
		
		FacebookGiftPane giftPaneComponent = newItem.GetComponentInChildren<FacebookGiftPane>();
		
		giftPaneComponent.AssignInfo(info);
		
		newItem.transform.parent = currentPaneRow.transform;
		
		// With the defaults (3 columns, x spacing 5, origin x -3), the panes sit at x -3, 2 and 7.
		// They sit at z -1, and y stays 0 inside the row.
		Vector3 relativePos = new Vector3(currentColumn * paneSpacing.x, 0.0f, -1.0f);
		newItem.transform.localPosition = relativePos + new Vector3(originPoint.x, 0.0f, 0.0f);
		
		currentColumn++;
		if(currentColumn == numColumns)
		{
			currentColumn = 0;
			AddNewRow();
		}
		
		uiListItem.ScanChildren();
		
		panes.Add(newItem);
	}
	
	public void UpdateGiftPaneDisplays()
	{
		int numPanes = panes.Count;
		
		for(int i = 0; i < numPanes; i++)
		{
			GameObject pane = panes[i];
			pane.SetActiveRecursively(true);
			FacebookGiftPane component = pane.GetComponentInChildren<FacebookGiftPane>();
			
			if(!component)
				continue;
			component.UpdateDisplay();
		}		
		
		scrollingList.PositionItems();
		
	}
	
	public void ClearPanes()
	{	
		scrollingList.ScrollListTo(0.0f);
		
		int numPanes = panes.Count;
		
		for(int i = numPanes - 1; i >= 0; i--)
		{
			GameObject pane = panes[i];
			Destroy(pane);
		}
		
		int numPaneRows = paneRows.Count;
		for(int i = numPaneRows - 1; i >= 0; i--)
		{
			GameObject paneRow = paneRows[i];
			// Removes the item at index 0 once per tracked row, emptying the list from the front.
			scrollingList.RemoveItem(0, true);
		}
		
		panes = new List<GameObject>();
		paneRows = new List<GameObject>();
		
		currentColumn = 0;
		currentPaneRow = null;
	}
	
	void AddNewRow()
	{
		GameObject row = new GameObject("Row");
		
		row.AddComponent("UIListItemContainer");
		
		paneRows.Add(row.gameObject);
		
		currentPaneRow = row;
	}
	
	void OnCloseButtonClicked()
	{
		Debug.Log("OnCloseButtonClicked");
		uiPanelManager.Dismiss();
		FacebookManager.Instance.HideBlackOverlay();
	}
	
	void OnSendGiftsButtonClicked()
	{
		Debug.Log("OnSendGiftsButtonClicked");
		uiPanelManager.Dismiss();
		FacebookManager.Instance.GetGiftableFriends(); 
	}
	
	/// <summary>
	/// Moves the popup to z -25 and turns on the mask camera. The crate then grows from 0.2 to full
	/// scale over 0.125 seconds, independent of time scale, while showing the white material until
	/// the tween completes.
	/// </summary>
	public void BringInSupplyDropPopup()
	{
		facebookMaskCamera.SetActiveRecursively(true);
		
		supplyDropPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
		
		SupplyDropSlot[] slots = supplyDropPopup.GetComponents<SupplyDropSlot>();
		
		foreach(SupplyDropSlot slot in slots)
			slot.RefreshLayers();
		
		// The material is captured before the swap so that the completion callback restores the
		// crate's own material.
		Material supplyDropCrateDefaultMaterial = supplyDropCrate.renderer.material;
		supplyDropCrate.renderer.material = supplyDropCrateWhiteMaterial;
		AudioMgr.Instance.PlayAtVolume(supplyDropOpenClip, 1.0f);
		
		supplyDropCrate.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		Tween tween = Go.to(supplyDropCrate.transform, 0.125f, new TweenConfig()
			.scale(new Vector3(1.0f, 1.0f, 1.0f), false)
			.setEaseType(EaseType.BackOut)
			.setUpdateType(UpdateType.TimeScaleIndependentUpdate)
			.onComplete((c)=>{
				supplyDropCrate.renderer.material = supplyDropCrateDefaultMaterial;
			})
		);
	}
	
	public void DismissSupplyDropPopup()
	{
		// Hides the popup by moving it to -1000 on every axis rather than deactivating it. The
		// mask camera is looked up here by name.
		supplyDropPopup.transform.localPosition = new Vector3(-1000.0f, -1000.0f, -1000.0f);
		GameObject.Find("FacebookMaskCamera").SetActiveRecursively(false);
	}
	
	public void OnScrollDownButtonClicked()
	{
		scrollingList.NudgeListDown();
	}
	
	public void OnScrollUpButtonClicked()
	{
		scrollingList.NudgeListUp();
	}
	
	void CloseSupplyDrop()
	{
		DismissSupplyDropPopup();
		
		RemoveSupplyDropPane(selectedGiftPane);
	}
	
	void RemoveSupplyDropPane(FacebookGiftPane pane)
	{
		Debug.Log("RemoveSupplyDropPane()");
	}
	
	void OnSupplyDropPaneUsed(FacebookGiftPane pane)
	{
		BringInSupplyDropPopup();
		supplyDropPopup.gameObject.SendMessage("startSpin");
		
		selectedGiftPane = pane;
		
		int numPanes = panes.Count;
		
		for(int i = 0; i < numPanes; i++)
		{
			GameObject comparePane = panes[i];
			// Matches panes by component identity. Only the first match is used through
			// FacebookManager by its gift id and removed from panes before the rebuild.
			if(comparePane.GetComponentInChildren<FacebookGiftPane>() == pane.GetComponentInChildren<FacebookGiftPane>())
			{				
				FacebookManager facebookManager = GameObject.Find("FacebookManager").GetComponent<FacebookManager>();
				facebookManager.UseGift(pane.GiftInfo.id);
				panes.RemoveAt(i);
				break;
			}
		}
		
		RefreshPanes();
	}
	
	public void OnCancelSupplyDropPopupPressed()
	{
		supplyDropPopup.gameObject.SendMessage("requestStop");
	}
}
