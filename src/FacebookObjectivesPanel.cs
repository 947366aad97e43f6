using UnityEngine;

public class FacebookObjectivesPanel : MonoBehaviour
{

	public UIPanelManager	uiPanelManager;				// reference to the UIPanelManager

	public UIScrollList		ScrollList;					// reference to the UIScrollList
	public GameObject		ItemPrefab;					// reference to the item prefab
	
	public GameObject		GameCenterButton;				// the GameCenter button
	
	private bool			isInitialized			= false;
	
	private void OnEnable()
	{	
		// make sure the panel has been initialized
		if(!isInitialized)
			return;
		
		// load up the list
		for(int i = 0; i < GameState.ObjectiveCount; i++)
		{
			GameObject item 		= (GameObject)Instantiate(ItemPrefab);
			ObjectiveItem objItem 	= item.GetComponent<ObjectiveItem>();
			
	   		// Objective keys are consecutive in the enum starting at ObjectiveOne.
	   		GameState.SaveKey key 	= GameState.SaveKey.ObjectiveOne + i;
			
			objItem.TitleText.Text 					= GameState.Instance.GetObjectiveTitle(key);
			objItem.DescriptionText.Text 			= GameState.Instance.GetObjectiveDescription(key);
			
			// Unearned objectives show icon 0; all other icons are hidden by scaling to zero.
			int completedIndex	= 0;
			
			if(GameState.Instance.GetIsObjectiveEarned(key))
				completedIndex	= GameState.Instance.GetObjectiveIconIndex(key);
			
			for(int x = 0; x < objItem.Icons.Length; x++)
			{
				if(x != completedIndex)
				{
					objItem.Icons[x].transform.localScale		= Vector3.zero;
				}
			}
			
			ScrollList.AddItem(item);
		}

		
		// position the game center button
		if(F84GameCenterBinding.isPlayerAuthenticated)
		{
			// re-position the button
			GameCenterButton.transform.localPosition	= GameCenterInitialPosition;
			
			// re-set the button to the proper size
			GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
		}
		else
		{
			// move the button off screen
			GameCenterButton.transform.localPosition	= new Vector3(10000,10000,10000);
		}	
		

		// set the last game flow
		SessionStats.Instance.UpdateGameFlow(name);
			
		
		// listen for any game center events
		F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;	

		// garbage collect since we aren't doing any more loading
		System.GC.Collect(); 
			
	}
	
	private void OnDisable()
	{
		// Clears only when a list could have been built.
		if(isInitialized)
			ScrollList.ClearList(true);
		
		isInitialized	= true;
		
		// stop listening from game center events
		F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;	

	}
	
	private Vector3 GameCenterInitialPosition;
	
	private void Start()
	{
		// store the initial position of the button
		GameCenterInitialPosition = GameCenterButton.transform.localPosition;	
	}

	// callbacks
	private void OnGameCenterAuthenticated()
	{
		// re-position the button
		GameCenterButton.transform.localPosition	= GameCenterInitialPosition;
		
		// re-set the button to the proper size
		GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
	}

	private void OnGameCenterPressed()
	{
		// show the achievements
		F84GameCenterBinding.ShowAchievements();	
	}
	
	private void OnBackPressed()
	{
		uiPanelManager.BringIn("LevelSelectPanel");
	}

}
