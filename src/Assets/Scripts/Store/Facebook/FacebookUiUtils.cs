using UnityEngine;

// Helpers shared by the Facebook build's panes
public static class FacebookUiUtils
{
	// "1234567" -> "1,234,567"
	public static string AddCommasToNumberString(string number)
	{
		int start = number.StartsWith("-") ? 1 : 0;
		for(int i = number.Length - 3; i > start; i -= 3)
		{
			number = number.Insert(i, ",");
		}
		return number;
	}
	
	// Shows a store item's thumbnail: its material and pixel area, as FacebookStorePane.UpdateSprite does
	public static void AssignSpriteStoreItemInfoThumbnail(Sprite sprite, Material material, StoreItemInfo info)
	{
		sprite.SetMaterial(material);
		sprite.SetLowerLeftPixel(info.thumbnailCoordsBottomLeft);
		sprite.SetPixelDimensions(info.thumbnailCoordsWidthHeight);
		sprite.UpdateUVs();
	}
}
