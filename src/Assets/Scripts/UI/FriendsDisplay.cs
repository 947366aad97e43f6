/*
 * Builds and maintains the leaderboard and invite scroll lists. Panes are created from prefabs
 * through each UIScrollList and given a Data dictionary, and their GameObjects are kept in
 * parallel lists so they can be searched and cleared. Choosing a category stores it, shows the
 * loading pane, clears the rankings and asks FacebookManager for the matching leaderboard, and the
 * button handlers route into that path. The static Instance is assigned in Start, so it is null
 * until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendsDisplay : MonoBehaviour {
	public GameObject friendPane;
	public GameObject playerPane;
	public GameObject invitePane;
	public GameObject leaderboardLoadingPane;
	public GameObject inviteLoadingPane;
	
	public Sprite FriendsButtonDark;
	public Sprite WorldwideButtonDark;
	
	public UIScrollList rankingsScrollList;
	public UIScrollList invitesScrollList;
	
	/// <summary>
	/// Mirrors the items added to rankingsScrollList. Its count drives NumPanes and default ranks,
	/// and ClearLeaderboard uses it to know how many list items to remove.
	/// </summary>
	List<GameObject> friendPanes = new List<GameObject>();
	List<GameObject> invitePanes = new List<GameObject>();
	public int maxNumPanes = 5;
	public Vector2 panesOrigin = new Vector2(0, 3.5f);
	public float panesSpacing = 2;
	
	private int playerRankingPane;
	
	private int currentScroll;
	
	private LeaderboardCategory currentLeaderboardCategory;
	
	private static FriendsDisplay instance;
	
	public static FriendsDisplay Instance { get { return instance; } }
	
	public LeaderboardCategory CurrentLeaderboardCategory
	{
		get { return currentLeaderboardCategory; }
		set { currentLeaderboardCategory = value; }
	}
	
	public int NumPanes
	{
		get { return friendPanes.Count; }
	}
	
	// Use this for initialization
	void Start () {
		instance = this;
		
		FacebookFriendInfo info = new FacebookFriendInfo();
		
		// The invite list is emptied at startup, so only panes added later through AddInvitePane
		// appear.
		this.invitesScrollList.ClearList(true);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public UIListItemContainer GetPlayerPane() {
		if ( friendPanes == null ) return null;
		// Linear scan that returns the first pane whose friendInfo id equals the player's
		// FacebookId. It returns null when no entry matches, and entries without a FriendPane on
		// the root object or without friendInfo are skipped.
		for ( int i=0, l=friendPanes.Count; i<l; ++i ) {

			Debug.Log(friendPanes[i]);
			FriendPane friendPaneScript = friendPanes[i].GetComponent<FriendPane>();
			Debug.Log(friendPaneScript);
			
			if ( friendPaneScript == null ) continue; // not a friend pane
			if ( friendPaneScript.friendInfo == null ) continue; // bad data
			
			if ( friendPaneScript.friendInfo.facebookId == FacebookManager.Instance.FacebookId ) {
				return friendPaneScript.GetComponent<UIListItemContainer>(); // found it!
			}
		}
		
		return null;
	}
	
	public void ScrollToPlayer()
	{
		UIListItemContainer playerPane = GetPlayerPane();
		if ( playerPane != null ) {
			rankingsScrollList.ScrollToItem(playerPane, 0.35f);
			Debug.Log("Player found.");
		}else{
			Debug.Log("Player not found.");
		}
	}
	
	public FriendPane AddFriendPane (FacebookFriendInfo friendInfo, int position = -1) {
		
		// Check if this is the player's Facebook ID - if so, use the player panel instead.
		bool isPlayer = friendInfo.facebookId == GameObject.Find ("FacebookManager").GetComponent<FacebookManager>().FacebookId;
		
		// The player's own entry is built from the playerPane prefab and everyone else's from
		// friendPane, but both are tracked in friendPanes alike.
		UIListItemContainer item = (isPlayer)?(UIListItemContainer)rankingsScrollList.CreateItem(playerPane):(UIListItemContainer)rankingsScrollList.CreateItem(friendPane);
		UIListItemContainer container = item.GetComponent<UIListItemContainer>();
		FriendPane pane = item.gameObject.GetComponentInChildren<FriendPane>();
		
		// Assign a position for the panel if no preference is specified.
		int assignedPosition = 0;
		// A position of -1 means append: with three panes already tracked, assignedPosition is 3
		// and the stored rank is 4. Passing 0 gives rank 1, and it does not change where the item
		// sits in friendPanes.
		if ( position == -1 ) {
			assignedPosition = this.NumPanes;
		} else {
			assignedPosition = position;
		}
		
		// The pane receives its data only through container.Data under the keys "friendInfo" and
		// "rank".
		container.Data = new Dictionary<string, object> {
			{"friendInfo", friendInfo},
			{"rank", assignedPosition + 1 }
		};
		
		// This runs after the rank is computed, so the default rank uses the count from before
		// this pane was added.
		friendPanes.Add(item.gameObject);
		
		return pane;
	}
	
	public FriendPane GetFriendPaneByUserId ( string facebookId ) {
		for ( int i=0, l=friendPanes.Count; i<l; ++i ) {
			
			GameObject go = friendPanes[i];
			FriendPane pane = go.GetComponent<FriendPane>();
			
			Debug.Log(go);
			Debug.Log(pane);
			
			if ( pane == null ) continue; // not a friend pane
			if ( pane.friendInfo == null ) continue; // bad data
			if ( pane.friendInfo.facebookId == facebookId ) {
				return pane;
			}
		}
		
		return null;
	}
	
	public void AddInvitePane (InvitePanelInfo info) {
		UIListItemContainer item = (UIListItemContainer)invitesScrollList.CreateItem(invitePane);
		UIListItemContainer container = item.GetComponent<UIListItemContainer>();
		FacebookInvitePane pane = item.gameObject.GetComponentInChildren<FacebookInvitePane>();
		
		// Invite panes carry only the "info" entry and get no rank.
		container.Data = new Dictionary<string, object> {
			{"info", info}
		};
		
		invitePanes.Add(item.gameObject);
	}
	
	public void UpdateToScrollPosition ( int position ) {
	}
	
	public void SetLeaderboardCategory ( LeaderboardCategory category, bool refresh = false ) {
		
		currentLeaderboardCategory = category;
		
		// The loading pane is shown before the old rows are cleared and the request is made, and
		// nothing in this method hides it again.
		ShowLeaderboardLoadingPane();
		
		switch (category) {
		case LeaderboardCategory.Friends:
			ClearLeaderboard();
			FacebookManager.Instance.GetFriendLeaderboards();
			FriendsButtonDark.renderer.enabled = false;
			WorldwideButtonDark.renderer.enabled = true;
			break;
			
		case LeaderboardCategory.Worldwide:
			ClearLeaderboard();
			FacebookManager.Instance.GetWorldWideLeaderboards();
			
			FriendsButtonDark.renderer.enabled = true;
			WorldwideButtonDark.renderer.enabled = false;
			
			break;
		}
		
		
	}
	
	public void ShowLeaderboardLoadingPane () {
		
		// Only z changes, while x and y are kept. Show and hide toggle between z -5.575 and -2000.
		leaderboardLoadingPane.transform.position = new Vector3(leaderboardLoadingPane.transform.position.x, leaderboardLoadingPane.transform.position.y, -5.575f);
		
	}
	
	public void HideLeaderboardLoadingPane() {
		leaderboardLoadingPane.transform.position = new Vector3(leaderboardLoadingPane.transform.position.x, leaderboardLoadingPane.transform.position.y, -2000f);
	}
	
	public void ShowInvitesLoadingPane () {
		inviteLoadingPane.transform.position = new Vector3(inviteLoadingPane.transform.position.x, inviteLoadingPane.transform.position.y, -5.575f);
	}
	
	public void HideInvitesLoadingPane() {
		inviteLoadingPane.transform.position = new Vector3(inviteLoadingPane.transform.position.x, inviteLoadingPane.transform.position.y, -2000f);
	}
	
	
	public void ClearLeaderboard() {
		int l = friendPanes.Count;
		for ( int i=l-1; i>=0; --i ) {
			GameObject go = friendPanes[i];
			// Always removes index 0, once per tracked pane. Each removal shifts the remaining
			// items forward, so l removals take out l items from the front before the tracking
			// list is replaced.
			rankingsScrollList.RemoveItem(0, true);
		}
		friendPanes = new List<GameObject>();
	}
	
	
	public void OnScrollUpButtonClicked () {
		Debug.Log("onScrollUpButtonClicked()");
		rankingsScrollList.NudgeListUp(-1, 0.35f);
	}
	
	public void OnScrollDownButtonClicked () {
		Debug.Log("onScrollDownBtnClicked()");
		rankingsScrollList.NudgeListDown(-1, 0.35f);
	}
	
	public void OnFriendsButtonClicked() {
		Debug.Log("OnFriendsButtonClicked()");
		SetLeaderboardCategory(LeaderboardCategory.Friends);
	}
	
	public void OnWorldWideButtonClicked() {
		Debug.Log("OnWorldWideButtonClicked()");
		SetLeaderboardCategory(LeaderboardCategory.Worldwide);
	}
}
