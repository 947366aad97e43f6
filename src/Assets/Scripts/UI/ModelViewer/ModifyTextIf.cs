/*
 * Swaps a SpriteText's text for newText, or for the localized string it keys when textIsLocKey is
 * set, if the running platform matches an enabled Android, iOS or Nook flag. The text is set at
 * Start; for localization keys it is set again on enable and on each OnLocalize message.
 */
using UnityEngine;

public class ModifyTextIf : MonoBehaviour {
	public SpriteText spriteText;
	public bool Android,iOS,Nook;
	private bool debugAndroid, debugiOS, debugNook;
	public string newText;
	public bool textIsLocKey = false;
	// Use this for initialization
	void Start () {
		setText();
	}
	
	private void setText()
	{
		if((Application.platform==RuntimePlatform.Android  && Android) || (Android && debugAndroid))
		{
			spriteText.Text = (textIsLocKey?Localization.instance.Get(newText):newText);
		}
		if((Application.platform==RuntimePlatform.IPhonePlayer && iOS) || (iOS && debugiOS))
		{
			spriteText.Text = (textIsLocKey?Localization.instance.Get(newText):newText);
		}
		if((GameState.NOOK && Nook) || (Nook && debugNook)){
			spriteText.Text = (textIsLocKey?Localization.instance.Get(newText):newText);
		}
	}
	
	private void OnEnable()
	{
		if(textIsLocKey) {
			setText();
			// Tells other components on this object that the text has changed; DontRequireReceiver
			// avoids an error when none of them handle OnLocalized.
			gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnLocalize()
	{
		if(textIsLocKey) {
			setText();
			gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}
	}
}
