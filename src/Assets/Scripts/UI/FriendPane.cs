/*
 * Fills a leaderboard row from the Data its list container carries (a "friendInfo" and a "rank").
 * It then shows the friend's picture, downloading it first when only its URL is known.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A row of the leaderboard column (on the same object as its UIListItemContainer): rank, name, score, level and picture
public class FriendPane : MonoBehaviour
{
	public SpriteText rankText;
	public SpriteText nameText;
	public SpriteText scoreText;
	public SpriteText levelText;
	public Sprite thumbnail;
	
	public FacebookFriendInfo friendInfo;
	
	void Start()
	{
		Dictionary<string, object> data = (Dictionary<string, object>)GetComponent<UIListItemContainer>().Data;
		// A row without data keeps its prefab texts.
		if(data == null)
			return;
		friendInfo = (FacebookFriendInfo)data["friendInfo"];
		rankText.Text = data["rank"].ToString();
		nameText.Text = friendInfo.name;
		scoreText.Text = FacebookUiUtils.AddCommasToNumberString(friendInfo.score.ToString());
		levelText.Text = "Level " + friendInfo.level;
		if(friendInfo.squarePicTexture != null)
			UpdatePicTexture();
		else if(!string.IsNullOrEmpty(friendInfo.squarePicUrl))
			StartCoroutine(RequestSquarePicTexture(friendInfo.squarePicUrl));
	}
	
	IEnumerator RequestSquarePicTexture(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// On a failed download the thumbnail stays as it was.
		if(www.error != null)
			yield break;
		// Kept on friendInfo, so UpdatePicTexture reads it from there.
		friendInfo.squarePicTexture = www.texture;
		UpdatePicTexture();
	}
	
	void UpdatePicTexture()
	{
		Texture2D picTexture = friendInfo.squarePicTexture;
		thumbnail.SetMaterial(new Material(Shader.Find("Texture Only Blended No Fog")));
		thumbnail.SetTexture(picTexture);
		thumbnail.SetPixelDimensions(new Vector2(picTexture.width, picTexture.height));
		// Lower-left at (0, height) together with the texture's full size makes the sprite show
		// the whole picture.
		thumbnail.SetLowerLeftPixel(new Vector2(0, picTexture.height));
	}
}
