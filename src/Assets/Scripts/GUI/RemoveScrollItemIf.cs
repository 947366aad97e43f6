/*
 * Removes its own game object from a scroll list when a platform flag set on this component
 * matches the running platform. OnEnable skips the check after a removal has happened.
 */
using UnityEngine;

public class RemoveScrollItemIf : MonoBehaviour
{
	public UIScrollList scrollList;
	public bool iOS;
	public bool Android;
	public bool Nook;
	private bool debugiOS;
	private bool debugAndroid;
	private bool debugNook;
	private bool done = false;
	public bool shouldDestroy = true;
	
	void OnEnable()
	{
		if(!done)
			ApplyModifications();
	}
	
	public void ApplyModifications()
	{
		if((Application.platform==RuntimePlatform.Android && Android) ||
			(Android && debugAndroid) ||
			(Application.platform==RuntimePlatform.IPhonePlayer && iOS) ||
			(iOS && debugiOS) ||
			(GameState.NOOK && Nook)||(Nook && debugNook) )
		{
			// Scans by index across the scene items and removes whichever entry wraps this game
			// object, passing shouldDestroy through to RemoveItem.
			for(int i = 0; i < scrollList.sceneItems.Length; ++i)
			{
				IUIListObject item = scrollList.GetItem(i);
				if( item != null && item.gameObject == this.gameObject )
				{
					scrollList.RemoveItem(item, shouldDestroy);
					done = true;
				}
			}
		}
	}
}
