/*
 * Shows one received gift in a list. It looks up the sender through FacebookManager, writes "From:
 * <name>" into the label and downloads the sender's picture into the thumbnail sprite. OnEnable
 * replays the last gift and cached texture so a re-enabled pane redraws. A click raises a static
 * event that carries the pane.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookGiftPane : MonoBehaviour
{
	
	public SpriteText name;
	public Sprite thumbnail;
	
	private GiftInfo giftInfo;
	public GiftInfo GiftInfo {
		get {
			return giftInfo;
		}
	}
	
	private Texture2D picTexture;
	
	public delegate void FacebookInboxPaneEvent(FacebookGiftPane pane);
	/// <summary>
	/// Static, so one subscription hears clicks from every pane, and handlers read the pane's
	/// GiftInfo.
	/// </summary>
	public static event FacebookInboxPaneEvent OnSupplyDropPaneUsed;
	
	WWW www;
	
	public void FireSupplyDropPaneUsedEvent()
	{
		if(OnSupplyDropPaneUsed != null)
			OnSupplyDropPaneUsed(this);
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		if(giftInfo != null)
			AssignInfo(giftInfo);
		
		if(picTexture != null)
			UpdatePicTexture();
	}
	
	public void UpdateDisplay()
	{
		AssignInfo(giftInfo);
	}
	
	public void AssignInfo(GiftInfo giftInfo)
	{
		
		this.giftInfo = giftInfo;
		FacebookFriendInfo info = FacebookManager.Instance.GetFriendInfoById(giftInfo.senderId);
		
		// An unknown sender still gets stored in giftInfo, but the name and picture stay as they
		// were.
		if(info == null)
			return;
		
		Debug.Log("Gift pic url: " + info.picUrl + "//" + info.squarePicUrl);
		SetName(info.name);
		StartCoroutine(RequestSquarePicTexture(info.picUrl));
	}
	
	IEnumerator RequestSquarePicTexture(string url)
	{
		Debug.Log("FacebookGiftPane::RequestSquarePicTexture()");
		Debug.Log(url);
		
		WWW www = new WWW(url);
		this.www = www;
        yield return www;
        // Kept so OnEnable can re-apply the picture without downloading it again.
        picTexture = www.texture;
        UpdatePicTexture();
	}
	
	void UpdatePicTexture()
	{	
		Material newMaterial = new Material(Shader.Find("Texture Only Blended No Fog"));
      	thumbnail.SetMaterial(newMaterial);
      	thumbnail.SetTexture(picTexture);
      	// With the size set to the full texture and the lower-left pixel at (0, height), a 50x50
      	// picture fills its whole area.
      	thumbnail.SetPixelDimensions(new Vector2(picTexture.width, picTexture.height));
		thumbnail.SetLowerLeftPixel(new Vector2(0, picTexture.height));
	}
	
	public void SetName(string name)
	{
		Debug.Log(this.name);
		this.name.Text = "From: " + name;
	}
	
	public void OnClicked()
	{
		Debug.Log("OnClicked");
		FireSupplyDropPaneUsedEvent();
	}
}
