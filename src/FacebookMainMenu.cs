/*
 * Handles the Facebook main menu buttons. Missions and Stats bring in their panels.
 */
using UnityEngine;

public class FacebookMainMenu : MonoBehaviour {
	
	public UIPanelManager uiPanelManager;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnRunButtonClicked()
	{
		// Run uses the scene's "PanelManager" to show gameplay, starts a new game and then
		// deactivates the menu's own panel manager and its children.
		UIPanelManager uiPanelManager = GameObject.Find("PanelManager").GetComponent<UIPanelManager>();
		uiPanelManager.BringIn("GameplayPanel");
		GameState.FireEventStartNewGame();
		this.uiPanelManager.gameObject.SetActiveRecursively(false);
	}
	
	void OnMissionsButtonClicked()
	{
		uiPanelManager.BringIn("MissionsPanel");
	}
	
	void OnStatsButtonClicked()
	{
		uiPanelManager.BringIn("StatsPanel");
	}
}
