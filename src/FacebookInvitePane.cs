/*
 * One row of the friend-invite list. On Start it takes the InvitePanelInfo stored under "info" in
 * the child list item's data. It shows the friend's name and downloads their picture when a URL is
 * set. The loaded texture is drawn on the thumbnail and also stored on the matching
 * FacebookFriendInfo. The invite button sends an invite to userId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookInvitePane : MonoBehaviour 
{
	public SpriteText name;
	public Sprite thumbnail;
	public string userId;
	public bool isChecked = false;
	/// <summary>
	/// Each time the pane is enabled, the renderers of these objects are switched off; the objects
	/// themselves stay active.
	/// </summary>
	public GameObject[] objectsToDeactivate;
	
	private string picUrl = string.Empty;
	
	private InvitePanelInfo info;
	
	private Texture2D picTexture;
	WWW www;
	
	// Use this for initialization
	void Start () {
		
		UIListItemContainer uiListItemContainer = gameObject.GetComponentInChildren<UIListItemContainer>();
		Dictionary<string, object> data = (Dictionary<string, object>)uiListItemContainer.Data;
		if(data != null)
		{
			AssignInfo((InvitePanelInfo)data["info"]);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AssignInfo(InvitePanelInfo info)
	{
		this.info = info;
		userId = info.id;
		SetName(info.name);
		SetPicUrl(info.picUrl);
		// An empty URL skips the download, and the thumbnail keeps whatever it showed.
		if(picUrl != string.Empty)
			StartCoroutine(RequestSquarePicTexture(this.picUrl));
	}
	
	public void OnEnable()
	{
		// Re-applies a picture that is already loaded, so it is not fetched again.
		if(picTexture != null)
			UpdatePicTexture();
		
		int count = objectsToDeactivate.Length;
		for(int i = 0; i < count; i++)
		{
			objectsToDeactivate[i].renderer.enabled = false;
		}
	}
	
	public void SetPicUrl(string url)
	{
		picUrl = url;
	}
	
	public void UpdatePicTexture()
	{	
		Material newMaterial = new Material(Shader.Find("Texture Only Blended No Fog"));
      	thumbnail.SetMaterial(newMaterial);
      	thumbnail.SetTexture(picTexture);
      	thumbnail.SetPixelDimensions(new Vector2(picTexture.width, picTexture.height));
		thumbnail.SetLowerLeftPixel(new Vector2(0, picTexture.height));
	}
	
	IEnumerator RequestSquarePicTexture(string url)
	{
		Debug.Log("FacebookInvitePane::RequestSquarePicTexture()");
		Debug.Log("loading..");
		
		WWW www = new WWW(url);
		this.www = www;
        yield return www;
        
        Debug.Log("loaded..");
        
        picTexture = www.texture;
        UpdatePicTexture();
		
		FacebookFriendInfo friendInfo = FacebookManager.Instance.GetFriendInfoById(userId);
		// Saves the texture on the shared friend record, where other code can reach it without
		// another download.
		friendInfo.squarePicTexture = picTexture;
	}
	
	public void SetName(string name)
	{
		this.name.Text = name;
	}
	
	public void OnInviteButtonClicked()
	{
		Debug.Log("OnInviteButtonClicked()");
		
		// Invite clicks are ignored while a run is active.
		if(FacebookManager.Instance.IsRunActive)
			return;
		
		FacebookManager facebookManager = GameObject.Find("FacebookManager").GetComponent<FacebookManager>();
		facebookManager.sendInviteToFriend(userId);
	}
}
