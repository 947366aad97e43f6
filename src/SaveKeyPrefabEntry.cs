/*
 * Pairs a prefab with a GameState save key.
 */
using UnityEngine;
	
/// <summary>
/// Lets Unity serialize entries inside component fields and lists.
/// </summary>
[System.Serializable] 
public class SaveKeyPrefabEntry
{
	public GameObject 			prefab;
	public GameState.SaveKey	saveKey;
}
