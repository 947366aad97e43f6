/*
 * Builds a scroll list with one item per objective each time the panel is enabled, and empties it
 * on disable. Only objectives and the Game Center button are handled here; the button sits at its
 * stored position when the player is authenticated and is moved far off-screen otherwise.
 */
using UnityEngine;
using System;

public class ObjectivesPanel : MonoBehaviour
{
	public UIScrollList ScrollList;
	public GameObject ItemPrefab;
	public GameObject GameCenterButton;
	
	private bool isInitialized;
	private Vector3 GameCenterInitialPosition;
	private void OnEnable()
	{
		// The first enable builds nothing, because the flag is only set by the first OnDisable,
		// which also skips clearing.
		if(!isInitialized) return;
		
		for(int i = 0; i < GameState.ObjectiveCount; i++)
		{
			GameObject go = Instantiate(ItemPrefab) as GameObject;
			ObjectiveItem itemScript = go.GetComponent<ObjectiveItem>();
			// Objective i is the SaveKey i places after ObjectiveOne, so i = 2 gives ObjectiveOne
			// + 2.
			GameState.SaveKey objective = GameState.SaveKey.ObjectiveOne + i;
			itemScript.TitleText.Text = GameState.Instance.GetObjectiveTitle(objective);
            itemScript.DescriptionText.Text = GameState.Instance.GetObjectiveDescription(objective);
			
			// Unearned objectives show icon 0; earned ones show their stored icon, and every other
			// icon is scaled to zero.
			int iconIndex = 0;
			if(GameState.Instance.GetIsObjectiveEarned(objective)) iconIndex = GameState.Instance.GetObjectiveIconIndex(objective);
			for(int j = 0; j < itemScript.Icons.Length; j++)
			{
				if(j != iconIndex)
				{
					itemScript.Icons[j].transform.localScale = Vector3.zero;	
				}
			}
			ScrollList.AddItem(go);
			itemScript.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}
		
		if(F84GameCenterBinding.isPlayerAuthenticated){
			GameCenterButton.transform.localPosition = GameCenterInitialPosition;
			GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
		} else {
			GameCenterButton.transform.localPosition = new Vector3(10000,10000,10000);
		}
		
        SessionStats.Instance.UpdateGameFlow(this.name);
		// Removed again in OnDisable, so the button reappears if authentication completes while
		// the panel is open.
		F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;
        GC.Collect();
	}
	
	private void OnDisable()
	{
		if(isInitialized) ScrollList.ClearList(true);
		isInitialized = true;
		F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;
	}

	private void Start(){
		// Runs after the skipped first OnEnable, so the saved position is the button's original
		// one, not the off-screen one.
		GameCenterInitialPosition = GameCenterButton.transform.localPosition;
	}
	
	private void OnGameCenterAuthenticated(){
		GameCenterButton.transform.localPosition = GameCenterInitialPosition;
		GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
	}
	
	private void OnGameCenterPressed(){
		F84GameCenterBinding.ShowAchievements();
	}
	
	private void OnGooglePlayServicesPressed()
	{
		if( F84GooglePlayGameServices.IsConnected() )
		{
			F84GooglePlayGameServices.ShowAchievements();
		}
		else
		{
			F84GooglePlayGameServices.BeginUserInitiatedSignIn();
		}
	}
	
	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}
}
