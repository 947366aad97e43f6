/*
 * Deactivates this object and detaches it from its parent when its flags match the current
 * platform or billing setup. The check runs in Start, or in each OnEnable when disableOnEnable is
 * set.
 */
using UnityEngine;

public class DisableIf : MonoBehaviour 
{

	public bool iOS;
	public bool Android;
	public bool Nook;
	public bool CarrierBilling;
	public bool ignoreIfCarrierBillingEnabled;
	public bool disableOnEnable;
	
	bool debugAndroid = false;
	bool debugiOS = false;
	bool debugNook = false;
	
	bool modificationsMade = false;
	
	void Start () 
	{
		if(!disableOnEnable) 
		{ 
			// disable at start
			makeModifications();
		} 
	}
	
	void OnEnable()
	{
		if(disableOnEnable)
		{
			// disable on enable
			makeModifications();
		}
	}
	
	void makeModifications()
	{	
		if(modificationsMade) { return; }
		
		// Returning here skips setting modificationsMade, so a later OnEnable checks again.
		if(ignoreIfCarrierBillingEnabled && GameState.ANDROID_FORTUMO_BILLING) { return; }
		
		// Nook devices are excluded here; the Nook rule handles them.
		if((Application.platform == RuntimePlatform.Android && Android && !GameState.NOOK) || (Android && debugAndroid))
		{
			gameObject.SetActiveRecursively(false);
			gameObject.transform.parent = null;
		}
		
		if((Application.platform == RuntimePlatform.IPhonePlayer && iOS) || (iOS && debugiOS))
		{
			gameObject.SetActiveRecursively(false);
			gameObject.transform.parent = null;
		}
		
		if(GameState.NOOK && Nook || (Nook && debugNook))
		{
			gameObject.SetActiveRecursively(false);
			gameObject.transform.parent = null;
		}
		
		// Setting all three platform flags disables the object on any platform.
		if(iOS && Android && Nook)
		{
			gameObject.SetActiveRecursively(false);
			gameObject.transform.parent = null;
		}
		
		// CarrierBilling disables the object with no platform check.
		if(CarrierBilling)
		{
			gameObject.SetActiveRecursively(false);
			gameObject.transform.parent = null;
		}
		
		modificationsMade = true;
	}
}
