using UnityEngine;

/// <summary>
/// Updates whether the App Key icon is visible or hidden behind the lock icon.
/// </summary>
public class AppKeyIcon : MonoBehaviour 
{
	// The unlocked icon, to be shown if user has App Key access.
	public GameObject unlockedIcon;
	private float _initialUnlockedZ;

	// The locked icon, to be shown if user doesn't have App Key access.
	public GameObject lockedIcon;
	private float _initialLockedZ;
	
	private void Awake()
	{
		_initialLockedZ = lockedIcon.transform.localPosition.z;
		_initialUnlockedZ = unlockedIcon.transform.localPosition.z;
	}

	private void OnEnable()
	{
		updateIcons();
		F84AppKey.onAccessChecked += onAccessChecked;
	}
	
	private void OnDisable()
	{
		F84AppKey.onAccessChecked -= onAccessChecked;
	}
	
	private void onAccessChecked(bool unlocked)
	{
		updateIcons();
	}
	
	private void updateIcons()
	{
		// We show the AppKey icon if the client has access
		bool hasAccess = F84AppKey.hasAppKey();
		
		Vector3 pos = unlockedIcon.transform.localPosition;
		pos.z = hasAccess == true ? _initialUnlockedZ : 1000;
		unlockedIcon.transform.localPosition = pos;
		
		pos = lockedIcon.transform.localPosition;
		pos.z = hasAccess == true ? 1000 : _initialLockedZ;
		lockedIcon.transform.localPosition = pos;
		
	}
}
