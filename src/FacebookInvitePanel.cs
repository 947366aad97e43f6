/*
 * Lists friends as a grid of check panes in a scrolling list, using the same row layout as the
 * gift inbox. When Invite is clicked, the checked friends' ids are sent to the hosting page. Start
 * creates the first row, so AddPane must only run after Start. The static CheckMarkUpdated event,
 * raised by any check pane, keeps the select-all mark in step with the panes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookInvitePanel : MonoBehaviour
{
	public GameObject friendPane;
	public GameObject selectAllCheckMark;
	
	private UIPanelManager uiPanelManager;
	
	public int numColumns = 3;
	int currentColumn = 0;
	int currentRow = 0;
	public Vector2 originPoint = new Vector2(-3.0f, 2.0f);
	public Vector2 paneSpacing = new Vector2(5.0f, 3.0f);
	public UIScrollList scrollingList;
	List<GameObject> panes = new List<GameObject>();
	
	List<GameObject> paneRows = new List<GameObject>();
	GameObject currentPaneRow = null;
	
	public delegate void FacebookInvitePanelEvent();
	/// <summary>
	/// The event is static, so it outlives any single panel. OnDestroy removes the handler that
	/// Start adds.
	/// </summary>
	public static event FacebookInvitePanelEvent CheckMarkUpdated;
	
	public static void FireCheckMarkUpdated ()
	{
		Debug.Log("FireCheckMarkUpdated()");
		if(CheckMarkUpdated != null)
			CheckMarkUpdated();
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(WaitOneFrame());
		uiPanelManager = GameObject.Find("FacebookPanelManager").GetComponent<UIPanelManager>();
		
		CheckMarkUpdated += OnCheckMarkUpdated;
		
		AddNewRow();
		UpdateSelectAllCheckMark();
	}
	
	void OnDestroy () {
		CheckMarkUpdated -= OnCheckMarkUpdated;
	}
	
	IEnumerator WaitOneFrame()
	{
		yield return null;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AddPane(InvitePanelInfo info)
	{
		// Relies on currentPaneRow, which Start or the row rollover below sets.
		UIListItemContainer uiListItem = currentPaneRow.GetComponent<UIListItemContainer>();
		
		if(uiListItem.GetScrollList() == null)
			scrollingList.AddItem(uiListItem);
		
		GameObject newItem = (GameObject)Instantiate(friendPane);
		
		FacebookInviteCheckPane component = newItem.GetComponentInChildren<FacebookInviteCheckPane>();
		
		newItem.transform.parent = currentPaneRow.transform;
		
		Vector3 relativePos = new Vector3(currentColumn * paneSpacing.x, 0.0f, -1.0f);
		newItem.transform.localPosition = relativePos + new Vector3(originPoint.x, 0.0f, 0.0f);
		
		currentColumn++;
		// A full row starts the next one at once, so currentPaneRow is never null after Start.
		if(currentColumn == numColumns)
		{
			currentColumn = 0;
			AddNewRow();
		}
		
		component.AssignInfo(info);
		
		uiListItem.ScanChildren();
		
		panes.Add(newItem);
	}
	
	void AddNewRow()
	{
		GameObject row = new GameObject("Row");
		
		row.AddComponent("UIListItemContainer");
		
		paneRows.Add(row.gameObject);
		
		currentPaneRow = row;
	}
	
	void OnCheckMarkUpdated()
	{
		UpdateSelectAllCheckMark();
	}
	
	/// <summary>
	/// Joins checked ids with commas and no trailing comma. Checked ids a and b give "a,b", and no
	/// checked panes give an empty string.
	/// </summary>
	public string GetIdsToInvite()
	{
		string ids = string.Empty;
		
		int selectedIds = 0;
		
		int numPanes = panes.Count;
		for(int i = 0; i < numPanes; i++)
		{
			GameObject pane = panes[i];
			FacebookInviteCheckPane component = pane.GetComponent<FacebookInviteCheckPane>();
			if(component.IsChecked)
			{
				if(selectedIds > 0)
				    ids += ",";
				ids += component.userId;
				selectedIds++;
			}	
		}
		return ids;
	}
	
	public bool IsAllSelected {
		get {
			int numPanes = panes.Count;
			// An empty list counts as not all selected, so the select-all mark stays hidden and
			// clicking it runs SelectAll over nothing.
			if(numPanes == 0)
				return false;
			int numChecked = 0;
			for(int i = 0; i < numPanes; i++)
			{
				GameObject pane = panes[i];
				FacebookInviteCheckPane component = pane.GetComponent<FacebookInviteCheckPane>();
				if(component.IsChecked)
					numChecked++;
			}
			return (numChecked >= numPanes);
		}
	}
	
	void SelectAll()
	{
		int numPanes = panes.Count;
		for(int i = 0; i < numPanes; i++)
		{
			GameObject pane = panes[i];
			FacebookInviteCheckPane component = pane.GetComponent<FacebookInviteCheckPane>();
			component.IsChecked = true;
		}
	}
	
	void DeselectAll()
	{
		int numPanes = panes.Count;
		for(int i = 0; i < numPanes; i++)
		{
			GameObject pane = panes[i];
			FacebookInviteCheckPane component = pane.GetComponent<FacebookInviteCheckPane>();
			component.IsChecked = false;
		}
	}
	
	void OnCloseButtonClicked()
	{
		uiPanelManager.Dismiss();
		FacebookManager.Instance.HideBlackOverlay();
	}
	
	/// <summary>
	/// If any pane is unchecked, this checks them all; otherwise it unchecks them all.
	/// </summary>
	void OnSelectAllClicked()
	{
		if(!IsAllSelected)
			SelectAll();
		else
			DeselectAll();
		
		// SelectAll and DeselectAll set IsChecked directly, which raises no CheckMarkUpdated, so
		// the select-all mark is refreshed here.
		UpdateSelectAllCheckMark();
	}
	
	public void UpdateSelectAllCheckMark()
	{
		// Uses the same show and hide depths as the check marks on each pane.
		if(IsAllSelected)
			selectAllCheckMark.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
		else
			selectAllCheckMark.transform.localPosition = new Vector3(0.0f, 0.0f, 2000.0f);
	}
	
	void OnInviteButtonClicked()
	{
		uiPanelManager.Dismiss();
		
		string idsToInvite = GetIdsToInvite();
		
		// Calls the page's inviteFriendIds JavaScript function with the comma-separated ids, after
		// the panel has been dismissed.
		Application.ExternalCall("inviteFriendIds", idsToInvite);
		FacebookManager.Instance.HideBlackOverlay();
	}
	
	public void OnScrollDownButtonClicked()
	{
		scrollingList.NudgeListDown();
	}
	
	public void OnScrollUpButtonClicked()
	{
		scrollingList.NudgeListUp();
	}
}
