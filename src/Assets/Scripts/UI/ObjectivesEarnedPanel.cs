/*
 * Lists the objectives just earned each time the panel is shown, and returns to the game-over
 * panel on Next or on any controller button. OnEnable builds one prefab row per earned key from
 * GameState, filling its title, its description and a single visible icon, and subscribes to
 * controller input. OnDisable empties the list and unsubscribes. The isInitialized flag is set
 * only in OnDisable, so the very first enable does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectivesEarnedPanel : MonoBehaviour
{
	public UIScrollList ScrollList;
	public GameObject ItemPrefab;
	public Scrollbar Slidebar;
	
	private bool isInitialized;
	
	private void OnEnable()
	{
		if(!isInitialized) return;
				
		List<GameState.SaveKey> objectivesEarned = GameState.Instance.ObjectivesLastEarned;
		for(int i = 0; i < objectivesEarned.Count; i++)
		{
			GameObject go = Instantiate(ItemPrefab) as GameObject;
			ObjectiveItem itemScript = go.GetComponent<ObjectiveItem>();
			itemScript.TitleText.Text = GameState.Instance.GetObjectiveTitle(objectivesEarned[i]);
            itemScript.DescriptionText.Text = GameState.Instance.GetObjectiveDescription(objectivesEarned[i]);
			itemScript.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
			
			// Every icon except the one at iconIndex is scaled to zero, and an index outside the
			// array hides them all.
			int iconIndex = GameState.Instance.GetObjectiveIconIndex(objectivesEarned[i]);
			for(int j = 0; j < itemScript.Icons.Length; j++)
			{
				if(j != iconIndex)
				{
					itemScript.Icons[j].transform.localScale = Vector3.zero;	
				}
			}
			Debug.Log(itemScript.TitleText.Text + "-" + itemScript.DescriptionText.Text);
			ScrollList.AddItem(go);
		}
		// The scrollbar is enabled only when more than five rows exist.
		Slidebar.SetIsEnabled( ScrollList.Count > 5 ? true : false );
        SessionStats.Instance.UpdateGameFlow(this.name);
		F84iCadeManager.buttonDown += OnControllerButtonDown;
        GC.Collect();
	}
	
	private void OnDisable()
	{
		if(isInitialized) ScrollList.ClearList(true);
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		isInitialized = true;

	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
	{
		if(buttonValue == F84iCadeManager.iCadeState.BUTTON_SELECT || buttonValue == F84iCadeManager.iCadeState.BUTTON_START || 
			buttonValue == F84iCadeManager.iCadeState.BUTTON_A || buttonValue == F84iCadeManager.iCadeState.BUTTON_B || 
			buttonValue == F84iCadeManager.iCadeState.BUTTON_C || buttonValue == F84iCadeManager.iCadeState.BUTTON_D || 
			buttonValue == F84iCadeManager.iCadeState.BUTTON_E || buttonValue == F84iCadeManager.iCadeState.BUTTON_F)
		{
			UIPanelManager.instance.BringIn("GameOverPanel");
		}
	}
	
	private void OnNextPressed()
	{
		UIPanelManager.instance.BringIn("GameOverPanel");
	}
}
