/*
 * Loads the gameplay scene additively in the background at low priority.
 */
using UnityEngine;

public class Test : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{ 
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		Application.LoadLevelAdditiveAsync("GameplayScene");
	}
}
