/*
 * Shows thumbnails for the two equipped gear slots. It refreshes them when enabled and whenever
 * FacebookStorePane raises its gear-selected or item-changed events, and unsubscribes on disable.
 * Each refresh reads gear indices 0 and 1 from GameState and looks up store item info through the
 * FacebookManager object.
 */
using UnityEngine;

public class GameplayGearBoxes : MonoBehaviour {

	public Sprite thumbnail1;
	public Sprite thumbnail2;
	public Material[] thumbnailMaterials;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable () {
		Debug.Log("ONENABLE CALLED FOR GAMEPLAY GEAR BOXES");
		FacebookStorePane.GearSelected += new FacebookStorePane.GearEventHandler(OnGearSelected);
		FacebookStorePane.ItemChanged += new FacebookStorePane.ItemEventHandler(OnItemChanged);
		
		UpdateSlots();
	}
	
	void OnDisable () {
		// Removing a newly built delegate works because delegate equality compares target and
		// method, so it matches the one added in OnEnable.
		FacebookStorePane.GearSelected -= new FacebookStorePane.GearEventHandler(OnGearSelected);
		FacebookStorePane.ItemChanged -= new FacebookStorePane.ItemEventHandler(OnItemChanged);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGearSelected ( StoreItem.Gear gear ) {
		UpdateSlots();
	}
	
	void OnItemChanged () {
		UpdateSlots();
	}
	
	public void UpdateSlots() {
		int gear1 	= (int)GameState.Instance.GetGearAtIndex(0);
		int gear2 	= (int)GameState.Instance.GetGearAtIndex(1);
		
		Debug.Log("Updated slots with "+gear1.ToString()+" , "+gear2.ToString());
		
		// Looked up by name on every refresh.
		FacebookManager facebookManager = GameObject.Find ("FacebookManager").GetComponent<FacebookManager>();
		// A gear value of 0 or less hides the slot; otherwise the thumbnail is shown and textured
		// using the store item's material index.
		if ( gear1 > 0 ) {
			thumbnail1.gameObject.active = true;
			StoreItemInfo info = facebookManager.GetStoreItemInfoBySaveKey( SaveKeyStoreItemMap.GetSaveKeyByGear((StoreItem.Gear)gear1) );
			FacebookUiUtils.AssignSpriteStoreItemInfoThumbnail(this.thumbnail1, thumbnailMaterials[info.materialIndex], info);
		} else {
			thumbnail1.gameObject.active = false;
		}
		
		if ( gear2 > 0 ) {
			thumbnail2.gameObject.active = true;
			StoreItemInfo info = facebookManager.GetStoreItemInfoBySaveKey( SaveKeyStoreItemMap.GetSaveKeyByGear((StoreItem.Gear)gear2) );
			FacebookUiUtils.AssignSpriteStoreItemInfoThumbnail(this.thumbnail2, thumbnailMaterials[info.materialIndex], info);
		} else {
			thumbnail2.gameObject.active = false;
		}
	}
}
