/*
 * Shows one selectable friend. AssignInfo stores the friend's id and name and starts downloading
 * the picture, which becomes the thumbnail once it arrives. Clicks toggle a check mark and notify
 * both the invite panel and the send-gifts panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookInviteCheckPane : MonoBehaviour 
{
	public SpriteText name;
	public Sprite thumbnail;
	public InvitePanelInfo invitePanelInfo;
	public string userId;
	
	private bool isChecked = false;
	/// <summary>
	/// The checked state is shown by moving the check mark: z -2 when checked, and z 2000 when
	/// unchecked.
	/// </summary>
	public bool IsChecked {
		get {
			return isChecked;
		}
		set {
			isChecked = value;
			Sprite checkSprite = checkMark.GetComponent<Sprite>();
			checkMark.transform.localPosition = isChecked ?
				new Vector3(0.0f, 0.0f, -2.0f) :
				new Vector3(0.5f, 0.5f, 2000.0f);
		}		
	}
	
	public GameObject checkMark;
	
	private string picUrl = string.Empty;
	
	private InvitePanelInfo info;
	
	WWW www;
	private Texture2D picTexture;
	
	// Use this for initialization
	void Start () {
		IsChecked = false;
		
		// Start and OnEnable both reapply a texture that has already downloaded, so a pane that is
		// re-enabled after its download still shows the picture.
		if(picTexture != null)
			UpdatePicTexture();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AssignInfo(InvitePanelInfo info)
	{
		invitePanelInfo = info;
		userId = info.id;
		SetName(info.name);
		SetPicUrl(info.picUrl);
		// No download starts when the URL is empty.
		if(picUrl != string.Empty)
			StartCoroutine(RequestSquarePicTexture(this.picUrl));
	}
	
	public void OnEnable()
	{
		if(picTexture != null)
			UpdatePicTexture();
	}
	
	public void SetPicUrl(string url)
	{
		picUrl = url;
	}
	
	void UpdatePicTexture()
	{	
		// Each call builds a new material and sizes the sprite to the full texture, with the
		// lower-left pixel set at the texture height.
		Material newMaterial = new Material(Shader.Find("Texture Only Blended No Fog"));
      	thumbnail.SetMaterial(newMaterial);
      	thumbnail.SetTexture(picTexture);
      	thumbnail.SetPixelDimensions(new Vector2(picTexture.width, picTexture.height));
		thumbnail.SetLowerLeftPixel(new Vector2(0, picTexture.height));
	}
	
	IEnumerator RequestSquarePicTexture(string url)
	{
		WWW www = new WWW(url);
		this.www = www;
        yield return www;
        picTexture = www.texture;
        UpdatePicTexture();
	}
	
	public void SetName(string name)
	{
		this.name.Text = name;
	}
	
	public void OnCheckButtonClicked()
	{
		Debug.Log("OnCheckButtonClicked()");
		IsChecked = !IsChecked;
		if(IsChecked)
		{
			Debug.Log("Checked");
		}
		else
		{
			Debug.Log("Unchecked");
		}
		FacebookInvitePanel.FireCheckMarkUpdated();
		FacebookSendGiftsPanel.FireCheckMarkUpdated();
	}
}
