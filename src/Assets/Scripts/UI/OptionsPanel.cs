/*
 * Drives the options screen: three sliders for music volume, sound volume and sensitivity, on/off
 * toggles, the Moga controller popup and a purchase restore. Each slider maps its knob x between
 * SliderMin and SliderMax to a 0–1 value stored in GameState, and OnDisplayed does the reverse
 * when the panel is shown. Settings are saved when the panel is disabled, except on the first
 * disable, and isInitialized also makes the first OnEnable do nothing. Restoring purchases is
 * split over two frames: the button shows ProcessingObject and sets a flag, then Update runs the
 * Fortumo checks and hides it.
 */
using UnityEngine;
using System;
using System.Collections;
using FortumoPay;
using System.Collections.Generic;

public class OptionsPanel : MonoBehaviour
{
	public Transform MusicSliderTransform;
	public Transform SoundSliderTransform;
	public Transform SensitivitySliderTransform;
	public GameObject TutorialOnGameObject;
	public GameObject TutorialOffGameObject;
	public GameObject FriendGameObject;
	public GameObject FriendOnGameObject;
	public GameObject FriendOffGameObject;
	public GameObject ZenModeGameObject;
	public GameObject ZenModeOnGameObject;
	public GameObject ZenModeOffGameObject;
	public GameObject MogaButtonObject;
	public GameObject MogaPopupGameObject;
	public GameObject MogaProGameObject;
	public GameObject MogaPocketGameObject;
	public GameObject NotificationsOnGameObject;
	public GameObject NotificationsOffGameObject;
	public Camera GUICamera;
	public SpriteText VersionText;
	public UIScrollList optionsList;
	public MusicManager MusicMgr;
	public MoreCoinsPanel StorePanel;
	public GameObject ProcessingObject;
	
	/// <summary>
	/// The music slider sets the volume of these sources, and on each move the slots from index 2
	/// onward are overwritten with the Music Player's sources.
	/// </summary>
	public AudioSource[] MusicSources;
	public AudioSource[] MusPlyrSources;
	
	private GameState gameState;
	private bool isInitialized;
	/// <summary>
	/// The restore button sets this and the next Update consumes it, so the restore runs in a later
	/// frame than the one that moves ProcessingObject into view.
	/// </summary>
	private bool _callRestorePurchasesNextFrame = false;
	/// <summary>
	/// All three sliders share these knob x limits, and the 3.2-unit span between them maps to the
	/// 0–1 setting range.
	/// </summary>
	private const float SliderMin = -0.4f;
	private const float SliderMax = 2.8f;
	
	private void OnDisable()
	{
		// The first disable is skipped, so settings are saved only on disables that come after
		// initialization.
		if(isInitialized) GameState.Instance.WriteSaveDataToMemCard();
		isInitialized = true;
	}
	
	private void OnEnable()
	{
		if(isInitialized)
		{
			// gameState is assigned in Start. The first OnEnable comes before Start but is skipped
			// by isInitialized, so OnDisplayed only runs once gameState is set.
			StartCoroutine(OnDisplayed());
			SessionStats.Instance.UpdateGameFlow(this.name);
			ProcessingObject.transform.localPosition = new Vector3(1110, 1110, -12);
		}
		optionsList.repositionOnEnable = false;
	}
	
	private void Start()
	{
		gameState = GameState.Instance;
		RemoveDisabledElementsFromScrollList();
		VersionText.Text = "Survival Run: v" + gameState.Version;
	}
	
	void Update(){
		if(_callRestorePurchasesNextFrame){
			_callRestorePurchasesNextFrame = false;
			restoreFortumoPurchases();
		}
	}
	
	private IEnumerator OnDisplayed()
	{
		// Waits one frame before placing the sliders and toggles from the saved settings.
		yield return null;
		
		SetMusicVolume(gameState.MusicVolume);
		SetSoundVolume(gameState.SoundVolume);
		SetTutorial(gameState.IsTutorialActive);
		SetFriendMarker(gameState.AreFriendMarkersActive);
		SetNotifications(gameState.AreNotificationsEnabled);
		SetZenMode(gameState.ZenModeActive);
		SetSensitivity(gameState.Sensitivity);
	}

	private void OnRestorePurchasesPressed(){
		Debug.Log("restore purchases");
		ProcessingObject.transform.localPosition = new Vector3(0, 0, -12);
		_callRestorePurchasesNextFrame = true;
	}

	private void restoreFortumoPurchases(){
		if(GameState.ANDROID_FORTUMO_BILLING){
			// A cloner counts as owned here only if it was not owned already and either the NOOK
			// service or the Android service reports Billed; the item is then marked owned and its
			// store entry refreshed.
			if(!GameState.Instance.CoinCounterfeit){
				if((GameState.NOOK && Fortumo.GetNonConsumablePaymentStatus("FORTUMO_SERVICE_ID_1", "FORTUMO_APP_SECRET_1", "Coin Cloner") == MessageStatus.Billed) || 
					(GameState.ANDROID_FORTUMO_BILLING && Fortumo.GetNonConsumablePaymentStatus("FORTUMO_SERVICE_ID_2", "FORTUMO_APP_SECRET_2", "Coin Cloner") == MessageStatus.Billed)){
					GameState.Instance.CoinCounterfeit = true;
					this.StorePanel.updateCounterfeitItem(this.StorePanel.coinCounterfeiter,GameState.Instance.CoinCounterfeit);
				}
			}
			if(!GameState.Instance.PremiumCounterfeit){
				if((GameState.NOOK && Fortumo.GetNonConsumablePaymentStatus("FORTUMO_SERVICE_ID_3", "FORTUMO_APP_SECRET_3", "Grub Cloner") == MessageStatus.Billed) || 
					(GameState.ANDROID_FORTUMO_BILLING && Fortumo.GetNonConsumablePaymentStatus("FORTUMO_SERVICE_ID_4", "FORTUMO_APP_SECRET_4", "Grub Cloner") == MessageStatus.Billed)){
					GameState.Instance.PremiumCounterfeit = true;
					this.StorePanel.updateCounterfeitItem(this.StorePanel.premiumCounterfeiter,GameState.Instance.PremiumCounterfeit);
				}
			}
		}
		// Saving and hiding the indicator happen whether or not Fortumo billing is enabled or
		// anything was restored.
		GameState.Instance.WriteSaveDataToMemCard();
		ProcessingObject.transform.localPosition = new Vector3(1110, 1110, -12);
	}
	private void OnMusicMoved(float amount)
	{
		float newPos;
		// An amount of 0 means a pointer drag, so the knob follows the mouse x in the GUI camera's
		// world space; any other amount nudges the knob from where it is.
		if(amount == 0)
		{
			newPos = GUICamera.ScreenToWorldPoint(Input.mousePosition).x;
		}
		else
		{
			newPos = MusicSliderTransform.position.x;
			newPos += amount;
		}
		
		// Clamping keeps the knob in range: a mouse at x 3.5 is pulled back to 2.8, which gives
		// volume 1.
		if(newPos > SliderMax) newPos = SliderMax;
		else if(newPos < SliderMin) newPos = SliderMin;
		
		Vector3 newPosition = MusicSliderTransform.position;
		newPosition.x = newPos;
		MusicSliderTransform.position = newPosition;
		
		// Example: x 1.2 gives (1.2 + 0.4) / 3.2 = 0.5.
		float newVol = (newPos - SliderMin) / (SliderMax - SliderMin);
		gameState.MusicVolume = newVol;
		
		// The Music Player's sources are copied into MusicSources from index 2 onward, so
		// MusicSources needs at least two more slots than that object has sources.
		MusPlyrSources = GameObject.Find("Music Player").GetComponents<AudioSource>();
		for(int i = 0; i < MusPlyrSources.Length; i += 1){
			MusicSources[i+2] = MusPlyrSources[i];
		}
		
		for(int i = 0; i < MusicSources.Length; i ++)
		{
			// Ignoring listener volume keeps music independent of AudioListener.volume, which the
			// sound slider sets.
			MusicSources[i].ignoreListenerVolume = true;
			MusicSources[i].volume = newVol;
		}
		MusicMgr.volume = newVol;
	}

	private void OnMusicMoved()
	{
		OnMusicMoved(0.0f);
	}
	
	private void OnSoundMoved(float amount)
	{
		Debug.Log("ARGUMENT SOUND MOVE: " + amount);
		float newPos;
		if(amount == 0)
		{
			newPos = GUICamera.ScreenToWorldPoint(Input.mousePosition).x;
		}
		else
		{
			newPos = SoundSliderTransform.position.x;
			newPos += amount;
		}
		
		if(newPos > SliderMax) newPos = SliderMax;
		else if(newPos < SliderMin) newPos = SliderMin;
		
		Vector3 newPosition = SoundSliderTransform.position;
		newPosition.x = newPos;
		SoundSliderTransform.position = newPosition;

		float newVol = (newPos - SliderMin) / (SliderMax - SliderMin);
		gameState.SoundVolume = newVol;
		
		// Sound effects are scaled globally through the listener, and the music sources opt out of
		// this.
		AudioListener.volume = newVol;
	}
	
	private void OnSoundMoved()
	{
		OnSoundMoved(0.0f);
	}

	private void OnSensitivityMoved(float amount)
	{
		float newPos;
		if(amount == 0)
		{
			newPos = GUICamera.ScreenToWorldPoint(Input.mousePosition).x;
		}
		else
		{
			newPos = SensitivitySliderTransform.position.x;
			newPos += amount;
		}
		
		if(newPos > SliderMax) newPos = SliderMax;
		else if(newPos < SliderMin) newPos = SliderMin;
		
		Vector3 newPosition = SensitivitySliderTransform.position;
		newPosition.x = newPos;
		SensitivitySliderTransform.position = newPosition;
		
		float newSen = (newPos - SliderMin) / (SliderMax - SliderMin);
		gameState.Sensitivity = newSen;
	}
	
	private void OnSensitivityMoved()
	{
		OnSensitivityMoved(0.0f);
	}
	
	private void OnTutorialPressed()
	{
		// Each toggle handler flips the GameState flag, then shows the matching on or off object.
		gameState.IsTutorialActive = !gameState.IsTutorialActive;
		SetTutorial(gameState.IsTutorialActive);
	}
	
	private void OnFriendMarkersPressed()
	{
		gameState.AreFriendMarkersActive = !gameState.AreFriendMarkersActive;
		SetFriendMarker(gameState.AreFriendMarkersActive);
	}
	
	private void OnZenModePressed()
	{
		gameState.ZenModeActive = !gameState.ZenModeActive;
		SetZenMode(gameState.ZenModeActive);
	}
	
	private void SetMusicVolume(float t)
	{
		Vector3 newPosition = MusicSliderTransform.localPosition;
		// This is the inverse of the slider mapping: t 0.5 puts the knob at -0.4 + 0.5 × 3.2 =
		// 1.2, written as a local x rather than a world x.
		newPosition.x = SliderMin + (t*(SliderMax-SliderMin));
		MusicSliderTransform.localPosition = newPosition;
	}
	
	private void SetSoundVolume(float t)
	{
		Vector3 newPosition = SoundSliderTransform.localPosition;
		newPosition.x = SliderMin + (t*(SliderMax-SliderMin));
		SoundSliderTransform.localPosition = newPosition;
	}
	
	private void SetTutorial(bool isOn)
	{
        if (isOn)
        {
            TutorialOnGameObject.SetActiveRecursively(true);
			TutorialOffGameObject.SetActiveRecursively(false);
        }
        else
        {
            TutorialOnGameObject.SetActiveRecursively(false);
			TutorialOffGameObject.SetActiveRecursively(true);
        }
	}
	
	private void SetFriendMarker(bool isOn)
	{
        if (isOn)
        {
            FriendOnGameObject.SetActiveRecursively(true);
			FriendOffGameObject.SetActiveRecursively(false);
        }
        else
        {
            FriendOnGameObject.SetActiveRecursively(false);
			FriendOffGameObject.SetActiveRecursively(true);
        }
	}
	
	private void SetNotifications(bool isOn)
	{
        if (isOn)
        {
            NotificationsOnGameObject.SetActiveRecursively(true);
			NotificationsOffGameObject.SetActiveRecursively(false);
        }
        else
        {
            NotificationsOnGameObject.SetActiveRecursively(false);
			NotificationsOffGameObject.SetActiveRecursively(true);
        }
	}
	
	private void SetZenMode(bool isOn)
	{
        if (isOn)
        {
            ZenModeOnGameObject.SetActiveRecursively(true);
			ZenModeOffGameObject.SetActiveRecursively(false);
        }
        else
        {
            ZenModeOnGameObject.SetActiveRecursively(false);
			ZenModeOffGameObject.SetActiveRecursively(true);
        }
	}

	private void SetSensitivity(float t)
	{
		Vector3 newPosition = SensitivitySliderTransform.localPosition;
		newPosition.x = SliderMin + (t*(SliderMax-SliderMin));
		SensitivitySliderTransform.localPosition = newPosition;
	}
	
	private void ViewMogaControls(){
		// PopupQueue receives this object and the name of the method that shows the popup.
		PopupQueue.addToQueue(this,"ShowMogaControlsPopup");
	}

	private void ShowMogaControlsPopup()
	{
		MogaPopupGameObject.transform.localPosition = new Vector3(0,0,-14);
		MogaPocketGameObject.SetActiveRecursively(!InputManager.isMogaControllerPro);
		MogaProGameObject.SetActiveRecursively(InputManager.isMogaControllerPro);
	}
	
	private void HideMogaControls(){
		MogaPopupGameObject.transform.localPosition = new Vector3(1000, 1000, 1000);
		// PopupQueue is told the popup was removed after it is moved off screen.
		PopupQueue.FireEventPopupRemoved();
	}
	
	public void RemoveDisabledElementsFromScrollList()
	{
		// Rows are kept unless they carry a DisableIf flagged for the running platform. Such rows
		// survive only when ignoreIfCarrierBillingEnabled is set and Fortumo billing is on. Rows
		// without a DisableIf are always kept.
		List<GameObject> workingList = new List<GameObject>();
		for(int i = 0; i < optionsList.sceneItems.Length; i++)
		{
			DisableIf divIf = optionsList.sceneItems[i].GetComponent<DisableIf>();
			if(divIf)
			{
				if(((divIf.iOS && Application.platform == RuntimePlatform.IPhonePlayer) || 
					(divIf.Android && Application.platform == RuntimePlatform.Android)))
				{
					if(divIf.ignoreIfCarrierBillingEnabled && GameState.ANDROID_FORTUMO_BILLING)
					{
						workingList.Add(optionsList.sceneItems[i]);
					}
				}
				else
				{
					workingList.Add(optionsList.sceneItems[i]);
				}
			}
			else
			{
				workingList.Add(optionsList.sceneItems[i]);
			}
		}
		
		optionsList.ClearList(false);
		for(int j = 0; j < workingList.Count; j++)
		{
			optionsList.AddItem(workingList[j]);
		}
		
		for(int k = 0; k < optionsList.sceneItems.Length; k++)
		{
			if(workingList.IndexOf(optionsList.sceneItems[k]) == -1)
			{
				optionsList.sceneItems = optionsList.sceneItems.RemoveItemFromArray(optionsList.sceneItems[k]);
				// Removing an entry shifts later entries down, so k steps back to check the entry
				// now at the same index.
				k--;
			}
		}
	}
	
	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}

	private void OnNotificationsPressed(){
		gameState.AreNotificationsEnabled = !gameState.AreNotificationsEnabled;
		SetNotifications(gameState.AreNotificationsEnabled);
	}
}
