/*
 * Declares a Unity component that can be attached to game objects.
 */
using UnityEngine;

public class MiningCart : MonoBehaviour {
	
	private void OnEnterWater()
	{
	}
}
