/*
 * Builds a grid of friend check panes inside a scroll list, lets the player pick friends, and
 * passes the chosen ids to the hosting page through Application.ExternalCall. AddPane lays panes
 * into row containers numColumns wide, keeping each pane in panes and each row in paneRows.
 * ClearPanes empties both lists and resets the layout cursor so the grid can be filled again.
 * UpdateSelectAllCheckMark keeps the select-all mark in step; it runs at Start, after the
 * select-all button and whenever the static CheckMarkUpdated event fires. Instance is set in
 * Start, so it is null before then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookSendGiftsPanel : MonoBehaviour
{		
	public delegate void FacebookSendGiftsPanelEvent();
	/// <summary>
	/// Static, so any code can raise it through FireCheckMarkUpdated without a reference to the
	/// panel; the subscription made in Start is removed in OnDestroy.
	/// </summary>
	public static event FacebookSendGiftsPanelEvent	CheckMarkUpdated;
	
	public GameObject		friendPane;
		
	public GameObject selectAllCheckMark;
	
	public UIScrollList scrollingList;
	private UIPanelManager uiPanelManager;
	
	public int numColumns = 3;
	public Vector2 originPoint= new Vector2(-3,2);
	public Vector2 paneSpacing = new Vector2(5,3);
	
	private int currentColumn = 0;
	private int currentRow = 0;
	
	private GameObject currentPaneRow;
	
	private List<GameObject> paneRows = new List<GameObject>();
	private List<GameObject> panes = new List<GameObject>();
	
	private static FacebookSendGiftsPanel instance;
	
	public static void FireCheckMarkUpdated()
	{
		if(CheckMarkUpdated != null)
			CheckMarkUpdated();
	}

	
	/// <summary>
	/// Returns false when there are no panes, so an empty list never shows the select-all mark.
	/// </summary>
	public bool IsAllSelected
	{
		get
		{
			int count = panes.Count;
			
			if(count == 0)
				return false;
			
			for(int i = 0; i < count; i++)
			{
				FacebookInviteCheckPane checkPane = panes[i].GetComponent<FacebookInviteCheckPane>();
				
				if(!checkPane.IsChecked)
					return false;
			}
			
			return true;
		}
	}
	
	public static FacebookSendGiftsPanel Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Start ()
	{
		instance = this;
		StartCoroutine(WaitOneFrame());
		uiPanelManager = GameObject.Find("FacebookPanelManager").GetComponent<UIPanelManager>();
		CheckMarkUpdated += OnCheckMarkUpdated;
		UpdateSelectAllCheckMark();
	}
	
	void OnDestroy ()
	{
		CheckMarkUpdated -= OnCheckMarkUpdated;
	}
	
	IEnumerator WaitOneFrame()
	{
		yield return null;
	}

	void Update ()
	{
	
	}
	
	// Callbacks
	void OnCheckMarkUpdated()
	{
		UpdateSelectAllCheckMark();
	}
	

	private void SelectAll()
	{
		int count = panes.Count;
		
		for(int i = 0; i < count; i++)
		{
			FacebookInviteCheckPane checkPane = panes[i].GetComponentInChildren<FacebookInviteCheckPane>();
			
			checkPane.IsChecked = true;
		}			
	}
	
	private void DeselectAll()
	{
		int count = panes.Count;
		
		for(int i = 0; i < count; i++)
		{
			FacebookInviteCheckPane checkPane = panes[i].GetComponentInChildren<FacebookInviteCheckPane>();
			
			checkPane.IsChecked = false;
		}			
	}

	public void UpdateSelectAllCheckMark()
	{
		if(IsAllSelected)
		{
			selectAllCheckMark.transform.localScale = new Vector3(1,1,1);
		}
		else
		{
			selectAllCheckMark.transform.localScale = new Vector3(0,0,0);
		}
	}
	

	
	/// <summary>
	/// Places the pane at x = originPoint.x + currentColumn * paneSpacing.x. With the defaults of 3
	/// columns, spacing 5 and origin -3, the panes land at -3, 2 and 7, and the third pane opens a
	/// new row. That row joins the scroll list only when the next pane is added, through the
	/// GetScrollList null check.
	/// </summary>
	public void AddPane(InvitePanelInfo info)
	{
		if(currentPaneRow == null)
		{
			AddNewRow();
		}
		
		
		UIListItemContainer paneRow = currentPaneRow.GetComponent<UIListItemContainer>();
		
		if(paneRow.GetScrollList() == null)
		{
			scrollingList.AddItem(paneRow);
		}
		
		GameObject pane = (GameObject) Instantiate(friendPane);
		FacebookInviteCheckPane paneScript = pane.GetComponent<FacebookInviteCheckPane>();
		paneScript.AssignInfo(info);
		pane.transform.parent = currentPaneRow.transform;
		Vector3 localXBasedPos = new Vector3(currentColumn*paneSpacing.x, 0,-1);
		
		pane.transform.localPosition = localXBasedPos + new Vector3(originPoint.x, 0, 0);
		
		currentColumn++;
		if(currentColumn == numColumns)
		{
			currentColumn = 0;
			AddNewRow();
		}	
		
		
		paneRow.ScanChildren();
		
		panes.Add(pane);
	}
	
	public GameObject GetPaneByFriendId(string id)
	{
		int count = panes.Count;
		
		for(int i = 0; i < count; i++)
		{
			FacebookInviteCheckPane pane = panes[i].GetComponent<FacebookInviteCheckPane>();

			InvitePanelInfo infoInPane = pane.invitePanelInfo;
			if(infoInPane.id == id)
			{
				return pane.gameObject;
			}

		}		
		
		return null;
	}
	
	/// <summary>
	/// Joins the user ids of checked panes with commas and no trailing comma; for example, checked
	/// ids a and c give "a,c", and no selection gives an empty string.
	/// </summary>
	public string GetIdsToSendTo()
	{
		string result = string.Empty;
		int numSelected = 0;
		
		int count = panes.Count;
				
		Debug.Log(count);
		for(int i = 0; i < count; i++)
		{
			FacebookInviteCheckPane pane = panes[i].GetComponentInChildren<FacebookInviteCheckPane>();
			
			if(pane.IsChecked){
				if(numSelected > 0)
					result += ",";
				Debug.Log(pane.IsChecked);
				result += pane.userId;
				numSelected++;
			}
		}
		
		
		return result;
	}
	
	
	private void AddNewRow()
	{
		GameObject newRow = new GameObject("Row");
		
		newRow.AddComponent("UIListItemContainer");
		
		paneRows.Add(newRow.gameObject);
		currentPaneRow = newRow;
	}
	
	/// <summary>
	/// Destroys every pane, then removes the first scroll-list item once for each recorded row. It
	/// resets the column and the current row so that the next AddPane starts a new row.
	/// </summary>
	public void ClearPanes()
	{
		scrollingList.ScrollListTo(0);
		
		int paneCount = panes.Count;
		
		for(int i = paneCount - 1; i >= 0; i--)
		{
			GameObject pane = panes[i];
			
			Destroy(pane);
		}
		
		int paneRowCount = paneRows.Count;
		for(int i = paneRowCount - 1; i >= 0; i--)
		{
			GameObject paneRow = paneRows[i];
			
			scrollingList.RemoveItem(0, true);
		}
		
		panes = new List<GameObject>();
		paneRows = new List<GameObject>();
		
		currentColumn = 0;
		currentPaneRow = null;
	}

	
	
	// CALLBACKS
	private void OnCloseButtonClicked()
	{
		uiPanelManager.Dismiss();
		FacebookManager.Instance.HideBlackOverlay();
	}
	
	private void OnSelectAllClicked()
	{
		if(!IsAllSelected)
		{
			SelectAll();
		}
		else
		{
			DeselectAll();
		}
		
		UpdateSelectAllCheckMark();
	}
	
	/// <summary>
	/// The panel is dismissed before the ids are read. The ids then go to the page-side function
	/// sendGiftsToFriendIds as one comma-separated string.
	/// </summary>
	private void OnSendGiftsButtonClicked()
	{
		Debug.Log("sendGiftsToFriendIds");
		uiPanelManager.Dismiss();
		string idsToSendTo = GetIdsToSendTo();
		Application.ExternalCall("sendGiftsToFriendIds", idsToSendTo);
		FacebookManager.Instance.HideBlackOverlay();
	}
	
	
	public void OnScrollDownButtonClicked()
	{
		scrollingList.NudgeListDown(-1, 0.35f);
	}

	public void OnScrollUpButtonClicked()
	{
		scrollingList.NudgeListUp(-1, 0.35f);

	}
	
}
