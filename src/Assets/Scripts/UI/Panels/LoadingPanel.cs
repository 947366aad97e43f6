/*
 * Empty MonoBehaviour: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class LoadingPanel : MonoBehaviour {
	
	public LoadingPanel()
	{	
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
