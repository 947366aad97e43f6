/*
 * Shows one friend entry with a name, a downloaded thumbnail and a checked flag that each button
 * click flips. AssignInfo fills the entry from an InvitePanelInfo and starts the picture download
 * only when a URL is present.
 */
using UnityEngine;
using System.Collections;

public class FacebookSendGiftCheckPane : MonoBehaviour
{		
	private InvitePanelInfo	info;
	
	public SpriteText name;
	public Sprite thumbnail;
	
	public string	userId;
	private bool	isChecked;

	public bool IsChecked
	{
		get
		{
			return isChecked;
		}		
		set
		{
			isChecked = value;
		}
	}
	
	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
	
	public void AssignInfo(InvitePanelInfo info)
	{
		userId = info.id;
		SetName(info.name);
		if(info.picUrl != string.Empty)
			SetPic( info.picUrl );
	}
	
	public void SetPic(string url)
	{
		StartCoroutine(RequestSquarePicTexture(url));
	}
	
	/// <summary>
	/// Waits for the download to finish, then gives the thumbnail a new material and maps the whole
	/// texture onto it, with the lower-left pixel placed at (0, height).
	/// </summary>
	IEnumerator RequestSquarePicTexture(string url)
	{
		Debug.Log("RequestSquarePicTexture()");
		Debug.Log(url);
		if(url != string.Empty){
			WWW www = new WWW(url);

			yield return www;
			Texture2D texture = www.texture;		
			
			Material newMaterial = new Material(Shader.Find("Texture Only Blended No Fog"));
			thumbnail.SetMaterial(newMaterial);
			thumbnail.SetTexture(texture);
			thumbnail.SetPixelDimensions(new Vector2(texture.width, texture.height));
			thumbnail.SetLowerLeftPixel(new Vector2(0, texture.height));
		}
	}
	
	public void SetName(string name)
	{
		this.name.Text = name;
	}
	
	public void OnCheckButtonClicked()
	{
		Debug.Log("OnCheckButtonClicked()");
		IsChecked = !IsChecked;
		
		if(IsChecked){
			Debug.Log("Checked");
		} else {
			Debug.Log("Unchecked");
		}
		
	}
}
